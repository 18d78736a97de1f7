// Stand-in for DOTween's UI module: tweens of a RectTransform's anchored position and of a UI
// graphic's alpha (color.a).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration) =>
            Tweener.Float(t, () => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            Tweener.Float(t, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, endValue, duration);

        /// <summary>Fades an Image, Text or any graphic: tweens its color's alpha.</summary>
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Tweener.Float(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);
    }
}
