/*
 * Base behavior that keeps the view it is attached to and forwards that view's property changing
 * and changed events, by property name, to the behavior's own BindableObject notification methods.
 * Subclasses override those methods to react to the view.
 */
using System.ComponentModel;

using Xamarin.Forms;

namespace FipMobile.ViewExtension.Behavior
{
    abstract class VisualBehavior<TView> : Xamarin.Forms.Behavior<TView> where TView : VisualElement
    {
        protected TView View { get; private set; }

        protected override void OnAttachedTo(TView bindable)
        {
            base.OnAttachedTo(bindable);
            // View is set before the handlers are added, so they can use it.
            View = bindable;

            View.PropertyChanged += OnPropertyChanged;
            View.PropertyChanging += OnPropertyChanging;
        }

        protected override void OnDetachingFrom(TView bindable)
        {
            // The handlers are removed, but View keeps pointing to the detached view.
            base.OnDetachingFrom(bindable);

            View.PropertyChanged -= OnPropertyChanged;
            View.PropertyChanging -= OnPropertyChanging;
        }

        void OnPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs args)
        {
            OnPropertyChanging(args.PropertyName);
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            OnPropertyChanged(args.PropertyName);
        }
    }
}
