/*
 * Points an arrow at whatever object TargetGameObject holds, bobbing it without end; setting null
 * stops the bob and parks the arrow far offscreen.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;

public class TutorialArrow : MonoBehaviour
{
    public ReactiveProperty<GameObject> TargetGameObject = new ReactiveProperty<GameObject>();

    [PostInject]
    public void PostInject()
    {
        var rectTransform = GetComponent<RectTransform>();
        TargetGameObject.Subscribe(o =>
        {
            if (o == null)
            {
                rectTransform.DOKill();
                rectTransform.anchoredPosition = new Vector2(10000, 0);
            }
            else
            {
                // Any earlier loop must be killed, or two endless tweens would fight over y.
                rectTransform.DOKill();
                var targetRect = o.GetComponent<RectTransform>();
                // Adds half of sizeDelta.y to the target's world position. For a height of 140
                // that is 70 up, and the arrow then bobs 20 down and back each second.
                var position = targetRect.position + Vector3.up * targetRect.sizeDelta.y / 2;
                rectTransform.position = position;
                rectTransform.DOMoveY((position.y - targetRect.sizeDelta.y / 7), 1)
                    .SetLoops(-1, LoopType.Yoyo);
            }
        });
    }
}
