/*
 * Tracks whether the EULA is approved for AppVersion. The flag is read lazily from preferences
 * under AppVersion and written back whenever it is set.
 */
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels
{
	public class EulaViewModel : BaseViewModel
	{
		public static readonly string PropertyApproved = "Approved";

		private readonly IPreferencesRepository _preferencesRepository;

		private bool _approvalSet;
		private bool? _approved;

		public string AppVersion { get; set; }

		public EulaViewModel(IPreferencesRepository preferencesRepository)
		{
			_preferencesRepository = preferencesRepository;
		}

		public bool Approved
		{
			get
			{
				// The value is read once and then cached, defaulting to false. AppVersion must
				// therefore be set before the first read.
				if (_approved == null)
					_approved = _preferencesRepository.ReadPreference(AppVersion, "ApprovedEULAHash", false);

				return (bool)_approved;
			}

			set
			{
				_preferencesRepository.WritePreference(AppVersion, "ApprovedEULAHash", value);
				_approvalSet = true;
				_approved = value;
				OnPropertyChanged(PropertyApproved);
			}
		}

		public bool WaitingApproval
		{
			// Stays true only until a value is set in this instance or the stored flag is true.
			// Even setting false ends the wait.
			get { return (!Approved && !_approvalSet); }
		}
	}
}
