// Stand-in for DOTween's UI shortcuts (DOTweenModuleUI and the TextMesh Pro ones): tweens of the
// UI stand-ins' values, run over the frames by the DOTween stand-in.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        /// <summary>Fades the alpha of an Image, a text (Text, TMP_Text, RTLTextMeshPro) or any other Graphic.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration).SetTarget(target);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).SetTarget(target);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            DOTween.To(() => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration).SetTarget(target);

        public static Tweener DOMinSize(this LayoutElement target, Vector2 endValue, float duration) =>
            DOTween.To(() => new Vector2(target.minWidth, target.minHeight), v => { target.minWidth = v.x; target.minHeight = v.y; }, endValue, duration).SetTarget(target);
    }
}
