/*
 * Sells plants for scrap and places them in buildLocation order. GrowPlant takes an index into the
 * parallel plant and plantCost arrays, spends the shared GameManager scrap and fills the next
 * slot. Update notices when every slot is filled, then once sets GameManager.plantsDone and
 * shrinks the shop panel away.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class BuildManager : MonoBehaviour
{
    [SerializeField] private GameObject[] plant;
    [SerializeField] private int[] plantCost;
    [SerializeField] private Transform[] buildLocation;

    [Header("UI Connections")]
    [SerializeField] private TextMeshProUGUI spinnerCost;
    [SerializeField] private TextMeshProUGUI brezzyCost;
    [SerializeField] private GameObject plantPanel;
    
    private int buildIndex = 0;

    private bool gardenComplete;

    private void Start()
    {
        // These two labels assume plantCost has at least entries 0 and 1.
        spinnerCost.text = plantCost[0].ToString();
        brezzyCost.text = plantCost[1].ToString();
    }

    private void Update()
    {
        
        if (buildIndex >= buildLocation.Length && !gardenComplete)
        {
            gardenComplete = true;
           
            GameManager.plantsDone = true;
            plantPanel.transform.DOScale(0, 0.4f).OnComplete(() => plantPanel.SetActive(false));
        }
        
    }

    public void GrowPlant(int plantType)
    {
        // Both enough scrap and a free slot are required. For example, with 100 scrap and a cost
        // of 30, scrap drops to 70 and buildIndex moves on. If either check fails, nothing
        // changes.
        if (GameManager.scrap >= plantCost[plantType] && buildIndex < buildLocation.Length)
        {
            GameManager.scrap -= plantCost[plantType];
            Instantiate(plant[plantType], buildLocation[buildIndex].position, Quaternion.identity);
            buildIndex++;
        }
        else
        {
            Debug.Log("Cannot grow plant.");
        }
    }
}
