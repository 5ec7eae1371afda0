/*
 * Abstract base for probe toggle commands. It adds Visible, Active and InError flags that raise
 * change notification through ChangeProperty under the Property names declared here and can be set
 * only within the assembly. It also provides InvalidateCommand to hide and disable the command,
 * and an empty virtual Refresh that derived commands extend.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public abstract class FipAutoCommand : ValidProbeStateCommand
    {
        public static string PropertyValue = "Value";
        public static string PropertyVisible = "Visible";
        public static string PropertyActive = "Active";
        public static string PropertyInError = "InError";

        private bool _visible;
        private bool _active;
        private bool _inError;

        protected FipAutoCommand(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }

        protected void InvalidateCommand()
        {
            // Resets every flag together: hidden, inactive, empty text, no error and disabled.
            // Derived commands call this when the probe lacks the feature or connector support.
            Visible = false;
            Active = false;
            Text = "";
            InError = false;
            Enabled = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the command is visible.
        /// </summary>
        public bool Visible
        {
            get => _visible;
            internal set => this.ChangeProperty(PropertyVisible, value, ref _visible);
        }

        public bool Active
        {
            get => _active;
            internal set => this.ChangeProperty(PropertyActive, value, ref _active);
        }

        public bool InError
        {
            get => _inError;
            internal set => this.ChangeProperty(PropertyInError, value, ref _inError);
        }
        
        /// <summary>
        /// Empty by default. Derived commands here call base.Refresh() before their own status
        /// update.
        /// </summary>
        protected virtual void Refresh() { }
    }
}
