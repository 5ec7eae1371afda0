/*
 * Keeps an automatic command's nullable value in step with the live probe sample and sends user
 * changes to the probe. When the sample subject reports a new sample, the subclass reads the value
 * from the device under the value lock, with a flag set so the change is not sent back, and
 * Refresh runs afterwards. A Value change made any other way reaches OnPropertyChanged, which
 * calls Execute to push it to the probe.
 */
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public abstract class FipAutoCommand<TValue>: FipAutoCommand where TValue: struct
    {
        /// <summary>
        /// Null until a value is first set; until then the getter reports default(TValue), e.g.
        /// false for bool.
        /// </summary>
        private TValue? _value;
        protected readonly SampleSubject SampleSubject;
        /// <summary>
        /// True only while UpdateValueFromSample runs, so a value read from the device is not
        /// echoed back through Execute.
        /// </summary>
        private bool _doNotSendValueToProbe;
        private readonly object _valueLock;

        protected FipAutoCommand(Models.ConnectionInfo connectionInfo, SampleSubject sampleSubject): base(connectionInfo)
        {
            _valueLock = new object();
            SampleSubject = sampleSubject;
            SampleSubject.PropertyChanged += SampleSubjectOnPropertyChanged;
        }

        protected Device.Magnification Magnification
        {
            get { return ConnectionInfo.FipHandle.Controls.Magnification; }
        }

        private void SampleSubjectOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SampleSubject.PropertySample)
                ChangeValueFromSample();
        }

        public virtual TValue Value
        {
            get { return _value != null ? _value.Value : new TValue(); }
            set { ChangeValue(value); }
        }

        public virtual bool ChangeValue(TValue value)
        {
            lock (_valueLock)
            {
                return ChangeProperty(PropertyValue, value, ref _value);
            }
        }

        private void ChangeValueFromSample()
        {
            lock (_valueLock)
            {
                _doNotSendValueToProbe = true;
                UpdateValueFromSample();
                _doNotSendValueToProbe = false;
            }
            // Runs outside the lock and after the flag is cleared.
            Refresh();
        }

        protected abstract void UpdateValueFromSample();

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Other properties, and Value changes that come from a sample, only notify.
            if (!_doNotSendValueToProbe && propertyName == PropertyValue)
                Execute(null);
        }
    }
}
