// Stand-in for Xamarin.Forms (animations), written from the program's callers. Nothing is drawn, so every animation ends at once at its final value.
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
        public static readonly Easing SinIn = new Easing(x => 1 - Math.Cos(x * Math.PI / 2));
        public static readonly Easing SinOut = new Easing(x => Math.Sin(x * Math.PI / 2));
        public static readonly Easing SinInOut = new Easing(x => -Math.Cos(Math.PI * x) / 2 + 0.5);
        public static readonly Easing CubicIn = new Easing(x => x * x * x);
        public static readonly Easing CubicOut = new Easing(x => Math.Pow(x - 1, 3) + 1);
        public static readonly Easing CubicInOut = new Easing(x => x < 0.5 ? 4 * x * x * x : Math.Pow(2 * x - 2, 3) / 2 + 1);
        public static readonly Easing SpringIn = new Easing(x => x * x * (2.7 * x - 1.7));
        public static readonly Easing SpringOut = new Easing(x => (x - 1) * (x - 1) * (2.7 * (x - 1) + 1.7) + 1);
        public static readonly Easing BounceIn = new Easing(x => x);
        public static readonly Easing BounceOut = new Easing(x => x);

        public double Ease(double v)
        {
            return _easingFunc(v);
        }

        public static implicit operator Easing(Func<double, double> func)
        {
            return new Easing(func);
        }
    }

    public class Animation
    {
        private readonly List<Animation> _children = new List<Animation>();
        private readonly Action<double> _step;
        private readonly double _start;
        private readonly double _end;
        private readonly Action _finished;

        public Animation()
        {
        }

        public Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null, Action finished = null)
        {
            _step = callback;
            _start = start;
            _end = end;
            _finished = finished;
        }

        public void Add(double beginAt, double finishAt, Animation animation)
        {
            _children.Add(animation);
        }

        public void Insert(double beginAt, double finishAt, Animation animation)
        {
            _children.Add(animation);
        }

        public Animation WithConcurrent(Animation animation, double beginAt = 0, double finishAt = 1)
        {
            _children.Add(animation);
            return this;
        }

        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            RunToEnd();
            finished?.Invoke(1, false);
        }

        internal void RunToEnd()
        {
            _step?.Invoke(_end);
            foreach (Animation child in _children)
            {
                child.RunToEnd();
            }
            _finished?.Invoke();
        }
    }

    public static class AnimationExtensions
    {
        public static bool AbortAnimation(this IAnimatable self, string handle)
        {
            return false;
        }

        public static bool AnimationIsRunning(this IAnimatable self, string handle)
        {
            return false;
        }

        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            animation.Commit(self, name, rate, length, easing, finished, repeat);
        }

        public static void Animate(this IAnimatable self, string name, Action<double> callback, double start, double end, uint rate = 16,
            uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            callback(end);
            finished?.Invoke(end, false);
        }

        public static void Animate(this IAnimatable self, string name, Action<double> callback, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            Animate(self, name, callback, 0, 1, rate, length, easing, finished, repeat);
        }

        public static void Animate<T>(this IAnimatable self, string name, Func<double, T> transform, Action<T> callback, uint rate = 16,
            uint length = 250, Easing easing = null, Action<T, bool> finished = null, Func<bool> repeat = null)
        {
            T value = transform(1);
            callback(value);
            finished?.Invoke(value, false);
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

        public static Task<bool> RelScaleTo(this VisualElement view, double dscale, uint length = 250, Easing easing = null)
        {
            return view.ScaleTo(view.Scale + dscale, length, easing);
        }

        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null)
        {
            view.Rotation = rotation;
            return Task.FromResult(false);
        }

        public static Task<bool> RelRotateTo(this VisualElement view, double drotation, uint length = 250, Easing easing = null)
        {
            return view.RotateTo(view.Rotation + drotation, length, easing);
        }

        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null)
        {
            view.Layout(bounds);
            return Task.FromResult(false);
        }

        public static void CancelAnimations(this VisualElement view)
        {
        }
    }
}
