/*
 * Holds game-wide state in static fields that other scripts read and write directly: the scrap
 * balance, and the plantsDone and turretDone flags set by the shop and the turret. Each frame the
 * E key can slide the shop panels off screen and back, and the balance label is refreshed. Once
 * both flags are true, it hides the scrap panel and sends a friend to friendEndPoint. From then on
 * it stops refreshing the balance.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField] private int startScrap = 100;
    public static int scrap;
    [SerializeField] private TextMeshProUGUI scrapUI;

    [SerializeField] private GameObject scrapPanel;
    [SerializeField] private GameObject upgradePanel;
    [SerializeField] private GameObject plantPanel;

    [SerializeField] private GameObject friend;
    [SerializeField] private Transform friendSpawn;
    [SerializeField] private Transform friendEndPoint;
    

    public static bool plantsDone;
    public static bool turretDone;

    private bool UIHidden;

    private Vector3 plantPanelStart;
    private Vector3 upgradePanelStart;

    private bool check = true;

    private static GameManager instance;
    public static GameManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The first instance becomes Instance; a later one removes only this component, not its
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void Start()
    {
        // Static fields keep their values across scene loads, so they are reset here.
        scrap = startScrap;
        plantsDone = false;
        turretDone = false;


        // These on-screen positions are the targets for sliding the panels back.
        plantPanelStart = plantPanel.transform.position;
        upgradePanelStart = upgradePanel.transform.position;
    }

    private void Update()
    {
        if (Input.GetKeyDown("e"))
        {
            if (UIHidden)
            {

                plantPanel.transform.DOMove(plantPanelStart, 0.8f);
                if (upgradePanel.activeInHierarchy)
                {
                    upgradePanel.transform.DOMove(upgradePanelStart, 0.8f);
                }

                UIHidden = !UIHidden;
            }
            else if (!UIHidden)
            {
                // Hiding moves panels 1000 units down. The upgrade panel moves only while active,
                // since the turret turns it off once fully upgraded.
                plantPanel.transform.DOMove(plantPanelStart + new Vector3(0, -1000), 0.8f);
                if (upgradePanel.activeInHierarchy)
                {
                    upgradePanel.transform.DOMove(upgradePanelStart + new Vector3(0, -1000), 0.8f);
                }
               
                UIHidden = !UIHidden;
            }
        }
       

        if (plantsDone && turretDone)
        {
            // check makes this hand-off run only once.
            if (check)
            {
                check = false;
                scrapPanel.transform.DOScale(0, 0.4f).OnComplete(() => scrapPanel.SetActive(false));
                GameObject spawnedFriend = Instantiate(friend, friendSpawn.position, Quaternion.identity);

                spawnedFriend.transform.DOMove(friendEndPoint.position, 5f).SetEase(Ease.OutSine);
            }

           
            return;
        }
        
        // Only the label is capped at 99999; the balance itself is not limited.
        if (scrap >= 99999)
        {
            scrapUI.text = "99999";
        }
        else
        {
            scrapUI.text = scrap.ToString();
        }
    }
}
