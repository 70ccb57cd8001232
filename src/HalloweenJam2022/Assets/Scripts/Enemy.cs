/*
 * Drives one enemy. On start it wiggles its pivot forever and slides linearly along X to
 * endPoint.x over moveTime, while projectiles call DamageEnemy. When health drops to zero or
 * below, Die drops a Scrap carrying scrapValue and destroys the enemy.
 */
using DG.Tweening;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    [SerializeField] private Transform pivotPoint;
    [SerializeField] private Vector2 endPoint = new Vector2(0f, 0f);
    [SerializeField] private float moveTime = 5f;

    [SerializeField] private GameObject scrap;

    [SerializeField] private int scrapValue = 10;
    [SerializeField] private float health = 5f;

    private void Start()
    {
        pivotPoint.DORotate(Vector3.back * 10, 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo).SetLoops(-1).SetId("Wiggle");
        // Only the X of endPoint moves the enemy; its Y only places the editor gizmo.
        transform.DOMoveX(endPoint.x, moveTime).SetEase(Ease.Linear);
    }

    public void DamageEnemy(float damage)
    {
        health -= damage;

        if (health <= 0)
        {
            Die();
        }
    }

    private void Die()
    {
        // Both tweens are killed before destruction so they stop driving a destroyed object.
        transform.DOKill();
        pivotPoint.DOKill();
        
        Instantiate(scrap, transform.position, Quaternion.identity).GetComponent<Scrap>().SetScrapValue(scrapValue);
        
        Destroy(gameObject);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(new Vector3(endPoint.x, endPoint.y, 0), 0.1f);
    }
}
