/*
 * Backs the disconnected screen. It starts and stops DetectionThreadLoop, mirrors its FipList into
 * a sorted selection list and feeds the chosen probe into ConnectCommand. Detection events arrive
 * through PropertyChanged: UpdateCount triggers RefreshList and AutoConnect triggers
 * TryAutoConnect. TryAutoConnect also runs whenever AutoConnectActivator's CanAutoConnect changes.
 * Selection changes in the list update ConnectCommand.SelectedFip, and RefreshListCount goes up
 * after every refresh.
 */
using System.ComponentModel;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Mvvm;


namespace Ralsanex.Fip.ViewModels.ViewModels.Connection
{
    public class DisconnectedViewModel : BaseViewModel
    {
        private readonly DetectionThreadLoop _detectionThreadLoop;

        private readonly ConnectCommand _connectCommand;
        private readonly AutoConnectActivator _autoConnectActivator;

        public static readonly string PropertyConnection = "Connection";
        public static readonly string PropertyRefreshListCount = "RefreshListCount";
        public static readonly string PropertyFipsListSelection = "FipsListSelection";

        private int _refreshListCount;

        private readonly SortedFipsListSelectionViewModel _fipListSelectionViewModel;

        #region Constructor

        public DisconnectedViewModel(DetectionThreadLoop detectionThreadLoop, ConnectCommand connectCommand, GotoSettingsCommand gotoSettingsCommand, AutoConnectActivator autoConnectActivator)
        {
            _detectionThreadLoop = detectionThreadLoop;
            _connectCommand = connectCommand;
            GotoSettingsCommand = gotoSettingsCommand;
            _autoConnectActivator = autoConnectActivator;

            _fipListSelectionViewModel = new SortedFipsListSelectionViewModel();
            // These two handlers stay attached for the object's life. Only the detection loop
            // handler is added and removed, by StartDetection and StopDetection.
            _fipListSelectionViewModel.PropertyChanged += FipListSelectionViewModelOnPropertyChanged;
            _autoConnectActivator.PropertyChanged += AutoConnectActivatorOnPropertyChanged;
        }

        private void AutoConnectActivatorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AutoConnectActivator.PropertyCanAutoConnect)
            {
                TryAutoConnect();
            }
        }

        private void FipListSelectionViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ListSelectionViewModel.PropertySelectedIndex)
            {
                ChangeSelectedFip();
            }
        }

        #endregion

        #region Dispose

        public override void Dispose()
        {
            // Stopping detection detaches the loop handler before base disposal runs.
            StopDetection();

            base.Dispose();
        }

        #endregion

        #region Public Properties

        public int RefreshListCount
        {
            get { return _refreshListCount; }
            private set { ChangeProperty(PropertyRefreshListCount, value, ref _refreshListCount); }
        }

        public SortedFipsListSelectionViewModel FipsListSelection
        {
            get { return _fipListSelectionViewModel; }
        }

        #endregion

        #region ICommand implementations

        public System.Windows.Input.ICommand ConnectSelectedFipCommand
        {
            get { return _connectCommand; }
        }

        public System.Windows.Input.ICommand GotoSettingsCommand { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns early if the loop already runs, so the handler is not attached twice. The
        /// handler is attached before Running is set, so events from the first pass are received.
        /// </summary>
        public virtual void StartDetection()
        {
            if (_detectionThreadLoop.Running)
            {
                return;
            }
            _detectionThreadLoop.PropertyChanged += DetectionThreadLoopOnPropertyChanged;
            _detectionThreadLoop.Running = true;

        }

        /// <summary>
        /// The reverse of StartDetection: it returns early when the loop is not running, otherwise
        /// detaches the handler and stops the loop.
        /// </summary>
        public void StopDetection()
        {
            if (!_detectionThreadLoop.Running)
            {
                return;
            }

            _detectionThreadLoop.PropertyChanged -= DetectionThreadLoopOnPropertyChanged;
            _detectionThreadLoop.Running = false;
        }

        #endregion

        private void DetectionThreadLoopOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DetectionThreadLoop.PropertyUpdateCount)
            {
                RefreshList();
            }
            else if (e.PropertyName == DetectionThreadLoop.PropertyAutoConnect)
            {
                TryAutoConnect();
            }

        }

        private void ChangeSelectedFip()
        {
            // A negative SelectedIndex clears the command's probe instead of indexing the list.
            if (FipsListSelection.SelectedIndex >= 0)
            {
                _connectCommand.SelectedFip = FipsListSelection.List[FipsListSelection.SelectedIndex];
            }
            else
            {
                _connectCommand.SelectedFip = null;
            }

        }

        /// <summary>
        /// Runs only while CanAutoConnect is true. It first resets the command's AutoConnect flag,
        /// and acts further only when the loop holds a probe.
        /// </summary>
        private void TryAutoConnect()
        {
            if (!_autoConnectActivator.CanAutoConnect)
            {
                return;
            }

            _connectCommand.AutoConnect = false;
            FipDescriptor autoConnect = _detectionThreadLoop.AutoConnect;
            if (autoConnect != null)
            {
                // The loop's probe is cleared before the command runs, so the same probe is not
                // connected twice. If clearing raises a nested notification, that call finds null
                // and returns before the command is set up here.
                _detectionThreadLoop.AutoConnect = null;
                _connectCommand.AutoConnect = true;
                _connectCommand.SelectedFip = autoConnect;
                _connectCommand.Execute(null);
            }
        }

        /// <summary>
        /// Merge matches entries by serial number. refreshObserver reports a matched entry as
        /// changed when Mode, ProgMode or Type differ or the new descriptor is Dirty.
        /// </summary>
        private void RefreshList()
        {
            System.Func<FipDescriptor, FipDescriptor, bool> refresh = (fip1, fip2) => fip1.SerialNumber == fip2.SerialNumber;
            System.Func<FipDescriptor, FipDescriptor, bool> refreshObserver = (fip1, fip2) => fip1.SerialNumber == fip2.SerialNumber && (fip1.Mode != fip2.Mode || fip1.ProgMode != fip2.ProgMode || fip1.Type != fip2.Type || fip2.Dirty);
            // A null list is merged as an empty array.
            if (_detectionThreadLoop.FipList == null)
            {
                _fipListSelectionViewModel.Merge(new FipDescriptor[] { }, refresh, refreshObserver);
            }
            else
            {
                _fipListSelectionViewModel.Merge(_detectionThreadLoop.FipList, refresh, refreshObserver);

            }

            int selectedIndex = _fipListSelectionViewModel.SelectedIndex;
            FipDescriptor selectedFip = selectedIndex < 0 ? null : _fipListSelectionViewModel.List[selectedIndex];

            // The command is re-synced only when the selected descriptor is a different object.
            // Because the check compares references, an equal but separate descriptor also
            // triggers it.
            if (!ReferenceEquals(_connectCommand.SelectedFip, selectedFip))
            {
                ChangeSelectedFip();
            }

            RefreshListCount++;
        }

        /// <summary>
        /// Delegates to GotoSettingsCommand with a null parameter.
        /// </summary>
        public bool CanGotoSettings()
        {
            return GotoSettingsCommand.CanExecute(null);
        }

    }
}
