/*
 * Resolves command instances from the IoC kernel by type. It also exposes an InteractionsLocked
 * flag that raises change notification through ChangeProperty and can be set only by derived
 * classes.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class CommandFactory : Factory
    {
        public static readonly string PropertyInteractionsLocked = "InteractionsLocked";
        private bool _interactionsLocked;

        public CommandFactory(IIoc kernel) : base(kernel)
        {
        }

        public TCommand GetCommand<TCommand>()
        {
            // Each call goes to the kernel. Whether a new or a shared instance comes back depends
            // on the kernel registration.
            return Kernel.Get<TCommand>();
        }
        /// <summary>
        /// Gets a value indicating whether interactions with the user are locked.
        /// </summary>
        public bool InteractionsLocked
        {
            get => _interactionsLocked;
            protected set => this.ChangeProperty(PropertyInteractionsLocked, value, ref _interactionsLocked);
        }
    }
}
