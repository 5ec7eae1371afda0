/*
 * Acts as one measure info that forwards capture state, capture parameters, measure state, optical
 * data and property notifications to whichever of three sources is current. These are the live
 * device info while connected, a saved measure, or a disconnected instance that always exists.
 * Every switch goes through ChangeCurrentMeasureInfo, which rewires notification forwarding and
 * passes the new connector to the base class. State is copied from the disconnected instance into
 * the live info on connect and back on disconnect, so it carries over between connections.
 */
namespace Ralsanex.Fip.ViewModels.Models
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Ralsanex.Fip.Api.Fibers;
    using Ralsanex.Fip.Models.Fip;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Fip.Models.Tests;
    using Ralsanex.Mvvm;

    public class MeasureInfoProxy : MeasureInfoBase
    {
        /// <summary>
        /// Live device measure info. It is null while disconnected and disposed on disconnect.
        /// </summary>
        private FipMeasureInfo _fipMeasureInfo;
        /// <summary>
        /// Last saved measure that was set. It is disposed only when a different saved measure
        /// replaces it.
        /// </summary>
        private SavedMeasureInfo _savedMeasureInfo;
        private MeasureInfoBase _currentMeasureInfo;
        /// <summary>
        /// Created once, seeded with the repository's selected test config, and used as the
        /// fallback whenever nothing else is current.
        /// </summary>
        private readonly FipMeasureInfo _disconnectedMeasureInfo;

        public MeasureInfoProxy(ITestConfigRepository testConfigRepository)
        {
            _disconnectedMeasureInfo = new FipMeasureInfo();
            _disconnectedMeasureInfo.ChangeTestConfig(testConfigRepository.SelectedTestConfig);
            // Construction ends with the disconnected instance as the current source.
            Disconnect(false);
        }

        public override CaptureState CaptureState
        {
            get { return _currentMeasureInfo.CaptureState; }
            set { _currentMeasureInfo.CaptureState = value; }
        }

        public override CaptureParameters CaptureParameters
        {
            get { return _currentMeasureInfo.CaptureParameters; }
            set { _currentMeasureInfo.CaptureParameters = value; }
        }

        public override FipMeasureState MeasureState
        {
            get { return _currentMeasureInfo.MeasureState; }
            set { _currentMeasureInfo.MeasureState = value; }
        }

        public override object OpticalData
        {
            get { return _currentMeasureInfo.OpticalData; }
        }

        public bool WaitToDisconnect { get; set; }

        /// <summary>
        /// Blocks the calling thread, polling every 250 ms, until WaitToDisconnect is cleared. It
        /// then copies the live info into the disconnected instance, disposes the live info and
        /// makes the disconnected instance current. With doNotReplaceSavedInfo set, a saved measure
        /// that is current stays current.
        /// </summary>
        public void Disconnect(bool doNotReplaceSavedInfo)
        {
            while (WaitToDisconnect)
            {
                TaskRunner.Current.Sleep(250);
            }
            if (_fipMeasureInfo != null)
            {
                _fipMeasureInfo.CaptureState = CaptureState.NotStarted;
                _disconnectedMeasureInfo.Copy(_fipMeasureInfo);
                _fipMeasureInfo.Dispose();
                _fipMeasureInfo = null;
            }
            ChangeCurrentMeasureInfo(_disconnectedMeasureInfo, doNotReplaceSavedInfo);
        }

        /// <summary>
        /// Dispatches by kind: this proxy itself is ignored, a SavedMeasureInfo becomes the saved
        /// source, and the disconnected instance triggers a disconnect. Anything else is cast to
        /// FipMeasureInfo, which throws InvalidCastException for other types.
        /// </summary>
        public void SetMeasureInfo(IMeasureInfo measureInfo)
        {
            if (this == measureInfo)
            {
                return;
            }
            var savedMeasureInfo = measureInfo as SavedMeasureInfo;
            if (savedMeasureInfo != null)
            {
                SetSavedMeasureInfo(savedMeasureInfo);
                return;
            }
            if (_disconnectedMeasureInfo == measureInfo)
            {
                Disconnect(false);
                return;
            }
            var fipMeasureInfo = (FipMeasureInfo)measureInfo;
            SetFipMeasureInfo(fipMeasureInfo, false);
        }

        /// <summary>
        /// Replaces the current connector's fibers with copies of the saved measure's fibers, so
        /// edits to them do not reach the saved measure. It does nothing when no saved measure is
        /// held.
        /// </summary>
        public void ReuseSavedFibers()
        {
            if (_savedMeasureInfo == null)
            {
                return;
            }
            Fibers fibers = _savedMeasureInfo.Connector.Fibers;
            var list = new List<MpoFiber>();
            foreach (MpoFiber fiber in fibers)
            {
                list.Add(fiber.Copy());
            }
            _currentMeasureInfo.Connector.UpdateFibers(list);
        }

        /// <summary>
        /// Returns to the live info when a device is connected, and otherwise falls back to the
        /// disconnected instance.
        /// </summary>
        public void SetFipMeasureInfo()
        {
            if (_fipMeasureInfo != null)
            {
                ChangeCurrentMeasureInfo(_fipMeasureInfo, false);
                return;
            }
            Disconnect(false);
        }

        /// <summary>
        /// Any previous live info is disconnected first, keeping a current saved measure in place.
        /// The new live info then receives the disconnected instance's state before it becomes
        /// current.
        /// </summary>
        public void SetFipMeasureInfo(FipMeasureInfo fipMeasureInfo, bool doNotReplaceSavedInfo)
        {
            if (_fipMeasureInfo != null)
            {
                Disconnect(true);
            }
            _fipMeasureInfo = fipMeasureInfo;
            _fipMeasureInfo.Copy(_disconnectedMeasureInfo);
            ChangeCurrentMeasureInfo(_fipMeasureInfo, doNotReplaceSavedInfo);
        }

        /// <summary>
        /// The old saved measure is disposed only when a different one arrives, so setting the same
        /// instance again keeps it alive.
        /// </summary>
        public void SetSavedMeasureInfo(SavedMeasureInfo savedMeasureInfo)
        {
            if (savedMeasureInfo != _savedMeasureInfo)
            {
                if (_savedMeasureInfo != null)
                {
                    _savedMeasureInfo.Dispose();
                }
                _savedMeasureInfo = savedMeasureInfo;
            }
            ChangeCurrentMeasureInfo(savedMeasureInfo, false);
        }

        public override bool HasMeasureToProcess()
        {
            if (_currentMeasureInfo != null)
            {
                return _currentMeasureInfo.HasMeasureToProcess();
            }

            return base.HasMeasureToProcess();
        }

        /// <summary>
        /// Null maps to the disconnected instance, and selecting the current source again does
        /// nothing. When doNotReplaceSavedInfo is true and the saved measure is current, the switch
        /// is skipped and the saved measure stays current.
        /// </summary>
        private void ChangeCurrentMeasureInfo(MeasureInfoBase measureInfo, bool doNotReplaceSavedInfo)
        {
            if (measureInfo == null)
            {
                measureInfo = _disconnectedMeasureInfo;
            }
            if (measureInfo == _currentMeasureInfo)
            {
                return;
            }
            if (doNotReplaceSavedInfo && _savedMeasureInfo == _currentMeasureInfo)
            {
                return;
            }
            if (_currentMeasureInfo != null)
            {
                _currentMeasureInfo.PropertyChanged -= CurrentFipMeasureInfoOnPropertyChanged;
            }
            _currentMeasureInfo = measureInfo;
            // The handler is removed from the old source before the swap and added to the new one
            // after it, so only the current source's notifications are re-raised.
            ChangeConnector(_currentMeasureInfo.Connector, true);
            _currentMeasureInfo.PropertyChanged += CurrentFipMeasureInfoOnPropertyChanged;
        }

        private void CurrentFipMeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        public override void StartNewMeasure()
        {
            _currentMeasureInfo.StartNewMeasure();
        }
    }
}
