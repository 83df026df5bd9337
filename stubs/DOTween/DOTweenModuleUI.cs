// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI) and its TextMesh Pro shortcut:
// fading a graphic (Image, RawImage, TMP text) and sizing a RectTransform.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class DOTweenModuleUI
    {
        /// <summary>Tweens the alpha of the graphic's colour; the red, green and blue it has each
        /// frame are kept.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => ShortcutExtensions.AxisTween(target, () => target.color.a, a =>
            {
                var c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, false);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => new Tweener(target, duration, () =>
            {
                var start = target.sizeDelta;
                return e =>
                {
                    var v = Vector2.LerpUnclamped(start, endValue, e);
                    target.sizeDelta = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
                };
            });
    }
}
