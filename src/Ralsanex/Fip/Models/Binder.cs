/*
 * Relays PropertyChanged events from a single source to one callback that receives only the
 * property name. Subscribe unsubscribes any earlier source, stores the new source and callback,
 * then hooks the event; Unsubscribe unhooks and clears the source. The generic subclass also keeps
 * the source under its concrete type.
 */
using System;
using System.ComponentModel;

namespace Ralsanex.Fip.Models
{
    public class Binder
    {
        public INotifyPropertyChanged Source { get; private set; }

        protected DelegateOnPropertyChanged OnPropertyChanged;

        public delegate void DelegateOnPropertyChanged(string propertyName);

        public void Unsubscribe()
        {
            if (Source != null)
                Source.PropertyChanged -= SourceOnPropertyChanged;

            Source = null;
        }

        public void Subscribe(INotifyPropertyChanged newSource, DelegateOnPropertyChanged onPropertyChange)
        {
            // Unhooking first keeps a Binder on at most one source, so repeated Subscribe calls
            // never stack handlers; a null newSource just leaves it detached with the new callback
            // stored.
            Unsubscribe();

            Source = newSource;
            OnPropertyChanged = onPropertyChange;

            if (Source != null)
                Source.PropertyChanged += SourceOnPropertyChanged;
        }

        private void SourceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (OnPropertyChanged != null)
                OnPropertyChanged.Invoke(e.PropertyName);
        }
    }

    public class Binder<TSource> : Binder
        where TSource : class, INotifyPropertyChanged
    {
        public TSource TypedSource { get; private set; }

        public void Subscribe(TSource newSource, DelegateOnPropertyChanged onPropertyChange)
        {
            base.Subscribe(newSource, onPropertyChange);

            TypedSource = newSource;
        }
    }
}
