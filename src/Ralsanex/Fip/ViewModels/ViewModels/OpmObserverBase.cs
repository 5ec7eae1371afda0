using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels
{
	/// <summary>
	/// Observes the optical power meter (OPM): whether one is present and whether it is in exclusive use.
	/// The application has no power meter of its own, so both stay false until a platform sets them.
	/// </summary>
	public class OpmObserverBase : BaseViewModel
	{
		/// <summary>
		/// Names passed with change notifications; they must equal the property names for bindings
		/// to update.
		/// </summary>
		public static readonly string PropertyIsOpmPresent = "IsOpmPresent";
		public static readonly string PropertyInExclusiveUse = "InExclusiveUse";

		private bool _isOpmPresent;
		private bool _inExclusiveUse;

		public bool IsOpmPresent
		{
			get { return _isOpmPresent; }
			// Protected, so only derived classes report presence or exclusive use.
			protected set { ChangeProperty(PropertyIsOpmPresent, value, ref _isOpmPresent); }
		}

		public bool InExclusiveUse
		{
			get { return _inExclusiveUse; }
			protected set { ChangeProperty(PropertyInExclusiveUse, value, ref _inExclusiveUse); }
		}
	}
}
