using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels
{
	/// <summary>
	/// Gives the view models (and the other services they need) from the container.
	/// </summary>
	public class ViewModelFactory : Factory
	{
		public ViewModelFactory(IIoc kernel) : base(kernel)
		{
		}

		/// <summary>
		/// Each call resolves through the container, so the instance's lifetime follows whatever
		/// binding is registered for TViewModel.
		/// </summary>
		public TViewModel GetViewModel<TViewModel>()
		{
			return Kernel.Get<TViewModel>();
		}
	}
}
