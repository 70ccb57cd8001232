/*
 * A scrap pickup that hops to a random point just below where it spawned. It is collected when the
 * mouse passes over it, or automatically after lifetime seconds. Collection adds scrapValue to the
 * shared GameManager balance once, then shrinks and destroys the pickup.
 */
using DG.Tweening;
using UnityEngine;

public class Scrap : MonoBehaviour
{
    [SerializeField] private int scrapValue = 10;
    [SerializeField] private float lifetime = 3f;

    private float counter;
    private bool check;
    private bool collected;

    private void Start()
    {
        transform.DOLocalJump(transform.position + new Vector3(Random.Range(-1f,1f), Random.Range(-0.8f,-1f), 0), 1, 1, 0.8f).SetEase(Ease.Linear);
    }

    public void SetScrapValue(int newValue)
    {
        scrapValue = newValue;
    }

    private void OnMouseEnter()
    {
        // Turning the collider off stops further hover events on this pickup.
        GetComponent<CapsuleCollider2D>().enabled = false;
        CollectScrap();
    }

    private void Update()
    {
        if (check)
        {
            return;
        }
        

        counter += Time.deltaTime;

        if (counter >= lifetime)
        {
            CollectScrap();
            check = true;
        }
    }

    private void CollectScrap()
    {
        // This flag keeps hover and timeout from both paying out.
        if (collected)
        {
            return;
        }
        collected = true;

        // Stops the jump tween so it cannot fight the shrink tween.
        transform.DOKill();
        
        GameManager.scrap += scrapValue;
        transform.DOScale(0, 0.5f).SetEase(Ease.InSine).OnComplete(() => Destroy(gameObject));
    }
}
