/*
 * Base for identification tabs. Enter, PrepareToLeave and Leave are empty hooks for derived tabs.
 * IsValid starts true and raises change notification through ChangeProperty when it changes.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    public abstract class TabbedViewModel : BaseViewModel
    {
        private bool _isValid;
        public static readonly string IsValidProperty = "IsValid";

        protected TabbedViewModel()
        {
            IsValid = true;
        }

        public virtual void Enter()
        {

        }

        public virtual void PrepareToLeave()
        {
            
        }

        public virtual void Leave()
        {
            
        }


        public bool IsValid
        {
            get { return _isValid; }
            protected set
            {
                ChangeProperty(IsValidProperty, value, ref _isValid);
            }
        }
    }

}
