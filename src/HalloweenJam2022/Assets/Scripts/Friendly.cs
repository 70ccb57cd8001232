/*
 * Wiggles a friendly figure forever: each sequence pass rotates its pivot 10 degrees and back.
 */
using DG.Tweening;
using UnityEngine;

public class Friendly : MonoBehaviour
{
    [SerializeField] private Transform pivotPoint;

    private void Start()
    {
        DOTween.Sequence().Append(pivotPoint.DORotate(Vector3.back * 10, 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo)).SetLoops(-1);
    }
}
