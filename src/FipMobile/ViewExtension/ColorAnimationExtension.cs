/*
 * Animates between two colors by interpolating each RGBA channel linearly and handing each frame's
 * color to a callback. The returned task completes when the animation finishes or is aborted.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace FipMobile.ViewExtension
{
    static class ColorAnimationExtension
    {
        static public Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
        {
            // For t = 0.5, red going from 0 to 1 gives 0.5, and the same applies to green, blue
            // and alpha.
            Func<double, Color> transform = (t) =>
                Color.FromRgba(fromColor.R + t * (toColor.R - fromColor.R),
                                fromColor.G + t * (toColor.G - fromColor.G),
                                fromColor.B + t * (toColor.B - fromColor.B),
                                fromColor.A + t * (toColor.A - fromColor.A));
            return ColorAnimation(self, "ColorTo", transform, callback, length, easing);
        }

        static public void CancelAnimation(this VisualElement self)
        {
            // Uses the same handle name as ColorTo, so the pending task then completes with true.
            self.AbortAnimation("ColorTo");
        }

        static Task<bool> ColorAnimation(VisualElement element, string name, Func<double, Color> transform, Action<Color> callback, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();

            // A frame every 16 ms. The task result is the animation's cancelled flag, so true
            // means the animation was aborted. The last argument stops it from repeating.
            element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c), () => false);
            return taskCompletionSource.Task;
        }
    }
}
