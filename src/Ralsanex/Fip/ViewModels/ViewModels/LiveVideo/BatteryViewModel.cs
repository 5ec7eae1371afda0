/*
 * Holds the battery readings shown during live video and raises a single low-battery user message.
 * Whether the battery is shown is recomputed from the connection handle on every update and
 * whenever the handle changes. UpdateCount is the one property here that goes through
 * ChangeProperty, so a view watches it and then re-reads Level, Recharging, IsCriticalLevel and
 * DisplayBattery. The critical-message latch is cleared only by Reset, which also runs when the
 * handle becomes invalid.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;
using System.ComponentModel;

namespace Ralsanex.Fip.ViewModels.ViewModels.LiveVideo
{
    public class BatteryViewModel : BaseViewModel
    {
        public static string PropertyUpdateCount = "UpdateCount";

        private int _updateCount;
        private readonly IUserMessageHandler _userMessageViewModel;
        private bool _criticalLevelDisplayed;
        private readonly ConnectionInfo _connectionInfo;

        public BatteryViewModel(IUserMessageHandler userMessageViewModel, ConnectionInfo connectionInfo)
        {
            _userMessageViewModel = userMessageViewModel;
            _connectionInfo = connectionInfo;
            // Dispose removes this handler. Otherwise the connection info keeps a reference to
            // this view model through its event.
            _connectionInfo.PropertyChanged += ConnectionInfoOnPropertyChanged;
        }

        public override void Dispose()
        {
            base.Dispose();
            _connectionInfo.PropertyChanged -= ConnectionInfoOnPropertyChanged;
        }

        private void ConnectionInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
            {
                // Passing true bumps UpdateCount even when DisplayBattery keeps its value, so
                // every handle change triggers a redraw.
                RefreshDisplayStatus(true);
                if (_connectionInfo.FipHandle.IsValid == false)
                {
                    // Clearing the latch lets the low-battery message appear again once a valid
                    // handle reports a critical level.
                    Reset();
                }
            }
        }

        public int UpdateCount
        {
            get { return _updateCount; }
            private set { ChangeProperty(PropertyUpdateCount, value, ref _updateCount); }
        }

        public int Level { get; private set; }

        public bool Recharging { get; private set; }

        public bool IsCriticalLevel { get; private set; }

        public bool DisplayBattery { get; private set; }

        public void UpdateBattery(int level, bool recharging, bool isCriticalLevel)
        {
            // Display status is checked before the values are stored. With an invalid handle or no
            // battery capability, the readings are dropped and UpdateCount does not move.
            RefreshDisplayStatus(false);
            if (DisplayBattery == false)
                return;

            Level = level;
            Recharging = recharging;
            IsCriticalLevel = isCriticalLevel;
            UpdateCount++;
            // The latch is set on the first critical reading. Repeated critical updates post only
            // one message until Reset clears it.
            if (IsCriticalLevel && _criticalLevelDisplayed == false)
            {
                _criticalLevelDisplayed = true;
                var message = UserMessageDetail.CreateMessage(UserMessageType.LowBattery);
                message.DismissAnswer = MessageType.None;
                _userMessageViewModel.SetMessage(message);
            }
        }

        private void RefreshDisplayStatus(bool incrementUpdateCount)
        {
            // DisplayBattery is true only when the handle is valid and its capability reports a
            // battery; either check failing hides it.
            if (!_connectionInfo.FipHandle.IsValid || !_connectionInfo.FipHandle.Capability.HasBattery)
            {
                DisplayBattery = false;
            }
            else
            {
                DisplayBattery = true;
            }

            if (incrementUpdateCount)
                UpdateCount++;
        }

        public void Reset()
        {
            _criticalLevelDisplayed = false;
        }
    }
}
