/*
 * Grows a plant that produces scrap. A tween scales it from 0.1 to 1 over growthTime, while Update
 * separately counts lifeTime to mark it grown and start its sway. Once grown, it drops a Scrap of
 * scrapValue above itself every 1/scrapRate seconds. It stops producing after both GameManager
 * goal flags are set.
 */
using DG.Tweening;
using UnityEngine;

public class Plant2 : MonoBehaviour
{
    [SerializeField] private Transform pivotPoint;
    [SerializeField] private float growthTime = 10f;
    [SerializeField] private float swayTime = 1f;
    

    [SerializeField] private GameObject scrap;

    [SerializeField] private float scrapRate = 0.5f;
    [SerializeField] private int scrapValue = 20;
    

    private bool isGrown;
    private float countdown;

    private float lifeTime;

    private void Start()
    {
        DOVirtual.Float(0.1f, 1, growthTime, v=>
        {
            transform.localScale = Vector3.one * v;
        }).SetEase(Ease.InOutSine);
    }

    private void Update()
    {
       if (!isGrown)
       {
           lifeTime += Time.deltaTime;
           if (lifeTime >= growthTime)
           {
               Grown();
           }
       }

       if (GameManager.plantsDone && GameManager.turretDone)
       {
           // This return also skips the countdown update below.
           return;
       }
       
       if (isGrown)
       {
           // countdown keeps falling during growth, so the first scrap appears as soon as the
           // plant is grown. With scrapRate 0.5, later drops come every 2 s.
           if (countdown <= 0)
           {
               Instantiate(scrap, transform.position + Vector3.up, Quaternion.identity).GetComponent<Scrap>().SetScrapValue(scrapValue);
               countdown = 1f / scrapRate;
           }

           
       }
       countdown -= Time.deltaTime;
    }

    private void Grown()
    {
        Debug.Log("Plant2 is Grown");
        isGrown = true;
        // Yoyo looping tips the pivot 8 degrees and back forever.
        pivotPoint.DORotate(Vector3.back * 8, swayTime, RotateMode.WorldAxisAdd).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }
}
