using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// Base view model class that contains all the dependency property
    /// infrastructure and other common members for view models.
    /// </summary>
    public abstract class NotifierObject : INotifyPropertyChanged, IDisposable {
        /// <summary>
        /// Maps a property name on a watched object to the property raised on this object.
        /// </summary>
        private class ChainInfo {
            public string TargetProperty { get; set; }
            public string SourceProperty { get; set; }
        }

        /// <summary>
        /// Null until the first ChainProperty and again after Dispose. Each target is subscribed
        /// once, however many chains it has.
        /// </summary>
        private Dictionary<INotifyPropertyChanged, List<ChainInfo>> _chainInfos;

        /// <summary>
        /// Notifies a view listener that an underlying view property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to dispose of the view model when it is no longer used.
        /// Defaults to clearing chained properties, views that require specific handling for
        /// disposing a view model must provide a specific implementation.
        /// </summary>
        public virtual void Dispose() {
            // A repeated Dispose returns here because the map was set to null.
            if (_chainInfos == null) {
                return;
            }

            foreach (var target in _chainInfos.Keys) {
                // Unsubscribing removes the handlers that let each target keep this object
                // reachable.
                target.PropertyChanged -= TargetOnPropertyChanged;
            }

            _chainInfos.Clear();
            _chainInfos = null;
        }

        /// <summary>
        /// Notifies listeners that the specified property changed.
        /// </summary>
        /// <param Name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first, so an unsubscribe between the check and the call cannot
            // leave it null.
            var propertyChangedHandler = PropertyChanged;

            if (propertyChangedHandler != null) {
                propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Changes a property field on the sub-class and invokes the
        /// OnPropertyChanged method if the value was changed.
        /// </summary>
        /// <param Name="propertyName"></param>
        /// <param Name="value"></param>
        /// <param Name="valueRef"></param>
        protected virtual bool ChangeProperty<T>(string propertyName, T value, ref T valueRef) {
            return ChangeProperty(propertyName, value, ref valueRef, null, null);
        }

        protected virtual bool ChangeProperty<T>(string propertyName, T value, ref T valueRef, Action<T> beforeChange, Action<T> afterChange) {
            // Equal values are neither assigned nor announced, and the method returns false.
            if (EqualityComparer<T>.Default.Equals(value, valueRef)) {
                return false;
            }

            // beforeChange gets the old value and afterChange the new one, each only when
            // non-null. Going from null to an object runs only afterChange.
            if (beforeChange != null && null!=valueRef) {
                beforeChange(valueRef);
            }

            valueRef = value;

            if (null!=valueRef)
                afterChange?.Invoke(valueRef);

            // Listeners are notified after both callbacks have run.
            OnPropertyChanged(propertyName);

            return true;
        }

        public void ChainProperty(INotifyPropertyChanged target, string targetProperty, string sourceProperty)
        {
            if (_chainInfos == null) {
                _chainInfos = new Dictionary<INotifyPropertyChanged, List<ChainInfo>>();
            }

            // Subscribe only when a target gets its first chain, so the handler is never attached
            // twice.
            if (!_chainInfos.TryGetValue(target, out var infos)) {
                infos = new List<ChainInfo>();
                _chainInfos[target] = infos;

                target.PropertyChanged += TargetOnPropertyChanged;
            }

            var info = new ChainInfo {TargetProperty = targetProperty, SourceProperty = sourceProperty};
            // Duplicates are kept, but lookups return the first match, so only its source property
            // is raised.
            infos.Add(info);

            // Raised immediately so listeners read the current value.
            OnPropertyChanged(info.SourceProperty);
        }

        public void UnchainProperty(INotifyPropertyChanged target, string targetProperty) {
            var info = GetInfo(target, targetProperty, out var infos);
            if (info == null) {
                return;
            }

            infos.Remove(info);

            // Once the last chain for a target is removed, its subscription and map entry are
            // dropped.
            if (infos.Count == 0) {
                target.PropertyChanged -= TargetOnPropertyChanged;
                _chainInfos.Remove(target);
            }
        }

        private void TargetOnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            var info = GetInfo((INotifyPropertyChanged)sender, e.PropertyName);
            if (info == null) {
                return;
            }

            OnPropertyChanged(info.SourceProperty);
        }

        private ChainInfo GetInfo(INotifyPropertyChanged target, string targetProperty) {
            return GetInfo(target, targetProperty, out _);
        }

        private ChainInfo GetInfo(INotifyPropertyChanged target, string targetProperty, out List<ChainInfo> infos) {
            infos = null;
            if (_chainInfos == null || !_chainInfos.TryGetValue(target, out infos)) {
                return null;
            }

            // Names match by ordinal equality. A null name, meaning all properties, matches only a
            // chain registered with a null name.
            return infos.FirstOrDefault(x => x.TargetProperty == targetProperty);
        }
    }
}
