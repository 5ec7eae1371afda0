// Stand-in for Xamarin.Forms (animations), written from the program's callers. Nothing is drawn: a view animation ends at once at its
// final value; an Animate sets its final value and reports the end after its length, on the main loop.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface IAnimatable
    {
        void BatchBegin();

        void BatchCommit();
    }

    public class Easing
    {
        private readonly Func<double, double> _easingFunc;

        public Easing(Func<double, double> easingFunc)
        {
            _easingFunc = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc));
        }

        public static readonly Easing Linear = new Easing(x => x);

        public double Ease(double v)
        {
            return _easingFunc(v);
        }

        public static implicit operator Easing(Func<double, double> func)
        {
            return new Easing(func);
        }
    }

    public static class AnimationExtensions
    {
        public static bool AbortAnimation(this IAnimatable self, string handle)
        {
            return false;
        }

        public static void Animate<T>(this IAnimatable self, string name, Func<double, T> transform, Action<T> callback, uint rate = 16,
            uint length = 250, Easing easing = null, Action<T, bool> finished = null, Func<bool> repeat = null)
        {
            T value = transform(1);
            callback(value);
            Task.Delay((int)length).ContinueWith(t => MainLoop.Post(() => finished?.Invoke(value, false)));
        }
    }

    /// <summary>View animations: each sets its final values at once and returns a finished task (false: not cancelled).</summary>
    public static class ViewExtensions
    {
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            view.Opacity = opacity;
            return Task.FromResult(false);
        }

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x;
            view.TranslationY = y;
            return Task.FromResult(false);
        }

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        {
            view.Scale = scale;
            return Task.FromResult(false);
        }

        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null)
        {
            view.Rotation = rotation;
            return Task.FromResult(false);
        }

        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null)
        {
            view.Layout(bounds);
            return Task.FromResult(false);
        }
    }
}
