/*
 * A bullet fired straight toward the target's position at launch, without homing. Each
 * Enemy-tagged trigger it enters spawns a short hit effect, damages that enemy if it has an Enemy
 * component, and uses up one pierce hit. The bullet is destroyed when pierce runs out or after 3
 * seconds.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [SerializeField] private float projectileSpeed = 10f;
    [SerializeField] private Rigidbody2D rB;
    [SerializeField] private GameObject hitParticle;

    
    private float damage = 1f;
    private float pierceHits = 1;

    private float timer;

    public void SetProjectile(Transform target, float givenDamage, float givenPierce)
    {
        damage = givenDamage;
        pierceHits = givenPierce;

        Vector3 dir = target.position - transform.position;

        // Speed scales with the fixed time step: at 0.02 s and projectileSpeed 10, 10 × 100 × 0.02
        // gives 20 units per second.
        rB.velocity = (dir.normalized * projectileSpeed * 100 * Time.fixedDeltaTime);
    }
    
    

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            GameObject effect = Instantiate(hitParticle, gameObject.transform.position, collision.gameObject.transform.rotation);
            Destroy(effect, 0.4f);
            
            if (collision.gameObject.TryGetComponent(out Enemy enemy))
            {
                enemy.DamageEnemy(damage);
                
            }
            // With pierce 2, the bullet passes through the first enemy and is destroyed at the
            // second.
            pierceHits--;
            if (pierceHits <= 0)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if (timer >= 3f)
        {
            Destroy(gameObject);
            
        }
    }
}
