/*
 * Starts a connection to the selected probe through the connection view model. The command is
 * enabled when a probe is selected and the current handle is not valid. It refreshes that state
 * whenever the selection changes or the connection info reports a new FipHandle.
 */
using System.ComponentModel;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class ConnectCommand : ValidStateCommand
    {
        private readonly ConnectionInfo _connectionInfo;
        private readonly ConnectionViewModel _connectionViewModel;
        private FipDescriptor _selectedFip;

        public ConnectCommand(ConnectionInfo connectionInfo, ConnectionViewModel connectionViewModel)
        {
            _connectionInfo = connectionInfo;
            _connectionViewModel = connectionViewModel;
            
            Text = Resources.Properties.Fip.Resources.Connect;
            _connectionInfo.PropertyChanged += ConnectionInfoOnPropertyChanged;
        }

        private void ConnectionInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FipHandle changes trigger a refresh.
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
                RefreshState();
        }

        protected override void EnableState()
        {
            // Connecting needs a selected probe and no valid handle, so the command disables once
            // a connection is established.
            Enabled = SelectedFip != null && !_connectionInfo.FipHandle.IsValid;
        }

        #region Properties

        public bool AutoConnect { get; set; }
        
        public FipDescriptor SelectedFip
        {
            get => _selectedFip;
            set
            {
                _selectedFip = value;
                // Assigning the selection always refreshes state, even when the same value is set.
                RefreshState();
            }
        }

        #endregion

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;
            // AutoConnect is passed to the view model unchanged.
            _connectionViewModel.ConnectFip(SelectedFip, AutoConnect);
        }
    }
}
