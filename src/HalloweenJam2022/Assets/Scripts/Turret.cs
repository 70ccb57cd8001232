/*
 * Aims at and fires on the nearest enemy, and sells upgrades for scrap. UpdateTarget runs every
 * 0.5 s and picks the closest Enemy-tagged object; with none left, it eases the pivot back to zero
 * rotation. Update turns the pivot toward the stored target and shoots every 1/fireRate seconds,
 * passing the current damage and pierce to each Projectile. Upgrade spends GameManager scrap on
 * one of three tracks. When all three reach level 3, Update sets GameManager.turretDone once and
 * shrinks the upgrade panel.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Turret : MonoBehaviour
{
    [SerializeField] private Transform pivotPoint;
    [SerializeField] private Transform firePoint;
    [SerializeField] private GameObject projectile;

    [SerializeField] private string enemyTag = "Enemy";

    [SerializeField] private AudioSource audioPlayer;
    
    [SerializeField] private TextMeshProUGUI damageCostText;
    [SerializeField] private TextMeshProUGUI fireRateCostText;
    [SerializeField] private TextMeshProUGUI pierceCostText;
    [SerializeField] private GameObject upgradePanel;

    [Header("Upgrade Stats")] 
    [SerializeField] private float fireRate = 1f;
    [SerializeField] private float damage = 1f;
    [SerializeField] private float pierceHits = 1;

    /// <summary>
    /// Each array lists level costs in order; its length is the number of levels. The matching
    /// parts array needs at least as many entries.
    /// </summary>
    [SerializeField] private int[] upgradeDamageCost = new[] {50, 100, 150};
    [SerializeField] private int[] upgradeFireRateCost = new[] {50, 100, 150};
    [SerializeField] private int[] upgradePierceCost = new[] {50, 100, 150};

    [Header("Upgrade Parts")] 
    [SerializeField] private GameObject[] upgradeDamageParts;
    [SerializeField] private GameObject[] upgradeFireRateParts;
    [SerializeField] private GameObject[] upgradePierceParts;

    /// <summary>
    /// Current level of each track, also the index of its next cost and part.
    /// </summary>
    private int upgradeDamage = 0;
    private int upgradeFireRate = 0;
    private int upgradePierce = 0;

    /// <summary>
    /// Keeps UpdateTarget from restarting the 3 s return tween on every tick while it runs; the
    /// tween's completion sets it back.
    /// </summary>
    private bool willReset = true;

    private Transform target;
    private float fireCountdown;

    private bool upgradeComplete;

    private void Start()
    {
        InvokeRepeating(nameof(UpdateTarget), 0f, 0.5f);

        // Reading index 0 requires each cost array to be non-empty.
        damageCostText.text = upgradeDamageCost[upgradeDamage].ToString();
        fireRateCostText.text = upgradeFireRateCost[upgradeFireRate].ToString();
        pierceCostText.text = upgradePierceCost[upgradePierce].ToString();

    }

    private void Update()
    {
        // The literal 3 matches the default three-level cost arrays; it is not taken from their
        // lengths.
        if (upgradeDamage == 3 && upgradeFireRate == 3 && upgradePierce == 3 && !upgradeComplete)
        {
            upgradeComplete = true;
            
            GameManager.turretDone = true;
            upgradePanel.transform.DOScale(0, 0.4f).OnComplete(() => upgradePanel.SetActive(false));
            
        }
        // A destroyed enemy compares equal to null in Unity, so the turret idles here until
        // UpdateTarget finds another enemy. fireCountdown is frozen meanwhile.
        if (target == null)
        {
            return;
        }

        Vector3 dir = target.position - pivotPoint.position;
        // Atan2 gives dir's angle from +X; subtracting 90 points the pivot's local up at the
        // target. For example, a target straight to the right gives 0 − 90 = −90 degrees.
        Quaternion lookRotation = Quaternion.AngleAxis(Mathf.Atan2(dir.y,dir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
        pivotPoint.DORotate(lookRotation.eulerAngles, 0.01f, RotateMode.Fast);

        Debug.DrawLine(firePoint.position, target.position, Color.red);

        if (fireCountdown <= 0)
        {
            Shoot();
            // fireRate 1 gives a shot each second. After two fire-rate upgrades, fireRate is 3 and
            // shots come every third of a second.
            fireCountdown = 1f / fireRate;
        }

        fireCountdown -= Time.deltaTime;
    }

    private void UpdateTarget()
    {
        
        
        GameObject[] enemies = GameObject.FindGameObjectsWithTag(enemyTag);

        if (enemies == null || enemies.Length == 0)
        {
            if (willReset && pivotPoint.rotation != Quaternion.Euler(Vector3.zero))
            {
                willReset = false;
                
                // If an enemy appears, pivotPoint.DOKill below stops this return tween.
                pivotPoint.DORotate(Vector3.zero, 3f).OnComplete(() => willReset = true);
            }
            return;
        }
        float shortestDistance = Mathf.Infinity;
        GameObject nearestEnemy = null;

        foreach (GameObject enemy in enemies)
        {
            float distance = Vector2.Distance(transform.position, enemy.transform.position);
            if (distance < shortestDistance)
            {
                shortestDistance = distance;
                nearestEnemy = enemy;
            }
        }
        
       
        // target is kept between scans, so for up to 0.5 s the turret may aim at an enemy that is
        // no longer the nearest.
        target = nearestEnemy.transform;
        willReset = true;
        pivotPoint.DOKill();
    }


    private void Shoot()
    {
        GameObject bulletInst = Instantiate(projectile, firePoint.position, firePoint.rotation);
        Projectile bullet = bulletInst.GetComponent<Projectile>();

        if (bullet != null)
        {
            bullet.SetProjectile(target, damage, pierceHits);
        }

       audioPlayer.Play();

    }

    public void Upgrade(string part)
    {
        // part must be exactly "Damage", "Fire Rate" or "Pierce"; any other value only logs. Too
        // little scrap changes nothing and logs nothing. Example: with damage 1, costs 50, 100,
        // 150 and 120 scrap, one upgrade leaves 70 scrap, damage 2, part 0 shown and the label at
        // 100.
        switch (part)
        {
            case "Damage":
                if (upgradeDamage >= upgradeDamageCost.Length)
                {
                    Debug.Log("Cannot Upgrade Further");
                }
                else
                {
                    if (GameManager.scrap >= upgradeDamageCost[upgradeDamage])
                    {
                        GameManager.scrap -= upgradeDamageCost[upgradeDamage];
                        damage++;
                        upgradeDamageParts[upgradeDamage].SetActive(true);
                        upgradeDamage++;
                        if (upgradeDamage < upgradeDamageCost.Length)
                        {
                            damageCostText.text = upgradeDamageCost[upgradeDamage].ToString();
                        }
                        else
                        {
                            // After the last level the label reads N/A, and later calls only log.
                            damageCostText.text = "N/A";
                        }
                    }
                }
                
                break;
            
            case "Fire Rate":
                if (upgradeFireRate >= upgradeFireRateCost.Length)
                {
                    Debug.Log("Cannot Upgrade Further");
                }
                else
                {
                    if (GameManager.scrap >= upgradeFireRateCost[upgradeFireRate])
                    {
                        GameManager.scrap -= upgradeFireRateCost[upgradeFireRate];
                        fireRate++;
                        upgradeFireRateParts[upgradeFireRate].SetActive(true);
                        upgradeFireRate++;
                        if (upgradeFireRate < upgradeFireRateCost.Length)
                        {
                            fireRateCostText.text = upgradeFireRateCost[upgradeFireRate].ToString();
                        }
                        else
                        {
                            fireRateCostText.text = "N/A";
                        }
                    }
                }
                break;
            
            case "Pierce":
                if (upgradePierce >= upgradePierceCost.Length)
                {
                    Debug.Log("Cannot Upgrade Further");
                }
                else
                {
                    if (GameManager.scrap >= upgradePierceCost[upgradePierce])
                    {
                        GameManager.scrap -= upgradePierceCost[upgradePierce];
                        pierceHits++;
                        upgradePierceParts[upgradePierce].SetActive(true);
                        upgradePierce++;
                        if (upgradePierce < upgradePierceCost.Length)
                        {
                            pierceCostText.text = upgradePierceCost[upgradePierce].ToString();
                        }
                        else
                        {
                            pierceCostText.text = "N/A";
                        }
                    }
                }
                break;

            default:
                Debug.Log("Something went wrong");
                break;
        }
        
        
    }
}
