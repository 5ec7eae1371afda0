/*
 * Builds the row models behind an app's about, settings, help and support screens: each screen
 * model fills a list of named sections, and each section holds a list of field models carrying a
 * label, an optional second label, a color, a row type and a typed value. A field's Value and Data
 * are bindable properties, so bound views see their changes, while the text properties are plain
 * and need NotifyChanged to refresh. The about screen builds its sections once in its constructor;
 * the other screens rebuild them in CreateSections, which first clears the list through the base
 * class. Tap actions are Commands that build a URI and hand it to the Xamarin.Essentials launcher.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties;
using Xamarin.Forms;
using FipMobile.Files.UserPrefs;
using Xamarin.Essentials;
using FipMobile.Sharing;
using FipMobile.Utilities;
using System.Threading;
using FipMobile.Ui;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.Models;
using DeviceInfo = FipMobile.Utilities.DeviceInfo;

namespace FipMobile.ViewModels
{
    using Fip = Ralsanex.Fip.Resources.Properties.Fip;

    /// <summary>
    /// Non-generic base for every row, so sections can hold fields of any value type in a single
    /// list; the display properties here are plain and are read by bindings only when they are set
    /// up or when NotifyChanged names them.
    /// </summary>
    public abstract class UserPreferencesFieldViewModel : BindableObject
    {
        #region Attached Properties

		/// <summary>
		/// Registered as an attached bindable property but read and written as an instance property
		/// through Data, so setting it goes through BindableObject and raises change notification.
		/// </summary>
		public static readonly BindableProperty DataProperty = BindableProperty.CreateAttached("Data", typeof(object), typeof(UserPreferencesFieldViewModel), default(object), BindingMode.OneWay);

		#endregion // Attached Properties

		#region Properties

		/// <summary>
		/// This must only be set by the UserPreferencesModel as setting this will NOT update the UserPreferencesModel
		/// </summary>
		public object Data { get => GetValue(DataProperty); set => SetValue(DataProperty, value); }

		/// <summary>
		/// SecondText, NoteText, NoteVisible and Text are auto-properties with no change event; a
		/// change made after the view has bound them stays invisible until NotifyChanged is called
		/// with the property name.
		/// </summary>
		public string SecondText { get; set; }

        public string NoteText { get; set; }

        public bool NoteVisible { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Starts true, so a field is enabled unless something turns it off.
        /// </summary>
        private bool enable = true;

        /// <summary>
        /// The setter only stores the flag and raises nothing; call NotifyChanged(nameof(IsEnable))
        /// after a change if a bound view must follow it.
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
            }
        }
        /// <summary>
        /// Gives code outside the class access to the protected OnPropertyChanged, used to refresh
        /// plain properties such as SecondText by name.
        /// </summary>
        internal void NotifyChanged(string name)
        {
            OnPropertyChanged(name);
        }

        /// <summary>
        /// Defaults to Color.Default from the constructor; each screen below sets it explicitly to
        /// black or the light blue style color.
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Row kind that the view uses to pick a layout, such as a heading, a single command or a
        /// two-label command.
        /// </summary>
        public UserPreferencesFieldType Type { get; set; }

		/// <summary>
		/// Implemented by the generic subclass, which puts Value back to the value it was built
		/// with.
		/// </summary>
		public abstract void RestoreToFactoryValue();

		#endregion // Properties

		#region Constructor

		/// <summary>
		/// Protected because only the generic subclass is meant to be created; it only sets the
		/// default text color.
		/// </summary>
		protected UserPreferencesFieldViewModel()
        {
			TextColor = Color.Default;
		}

		#endregion // Constructor
	}

	/// <summary>
	/// Typed field whose Value is a bindable property of type T, remembering the constructor
	/// argument as its factory value for resets.
	/// </summary>
	public class UserPreferencesFieldViewModel<T> : UserPreferencesFieldViewModel
    {
        #region Protected Members

		/// <summary>
		/// True by default, so every field resets unless a caller opts it out through
		/// CanResetValue.
		/// </summary>
		private bool canResetValue = true;

		#endregion // Protected Members

		#region Attached Properties

		/// <summary>
		/// One bindable property per closed generic type, since a static field of a generic class
		/// exists separately for each T.
		/// </summary>
		public static readonly BindableProperty ValueProperty = BindableProperty.CreateAttached("Value", typeof(T), typeof(UserPreferencesFieldViewModel<T>), default(T), BindingMode.OneWay);

		#endregion // Attached Properties

		#region Properties

		/// <summary>
		/// Readonly and set once in the constructor, so a reset always returns to the constructor
		/// argument even after Value has changed many times.
		/// </summary>
		public readonly T FactoryValue;

		/// <summary>
		/// This must only be set by the UserPreferencesViewModel
		/// </summary>
		public T Value { get => (T)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

		/// <summary>
		/// Read by RestoreToFactoryValue; setting it to false makes a reset leave the current Value
		/// alone.
		/// </summary>
		public bool CanResetValue { get => canResetValue; set => canResetValue = value; }

		#endregion // Properties

		/// <summary>
		/// For Command fields the argument is default(Command), which is null, so such a field has
		/// no action until a Command is assigned to Value.
		/// </summary>
		public UserPreferencesFieldViewModel(T defaultValue)
        {
            // The chained assignment stores the argument as FactoryValue and then pushes the same
            // value into the bindable Value, so both start equal.
            var x = FactoryValue = defaultValue;
            Value = x;
        }

        /// <summary>
        /// Example: a bool field built with false and later set to true goes back to false here,
        /// unless CanResetValue was set to false, in which case it stays true.
        /// </summary>
        public override void RestoreToFactoryValue()
        {
            if (CanResetValue)
            {
                Value = FactoryValue;
            }
        }
    }

    /// <summary>
    /// Groups fields under a heading; Fields starts as an empty list and is usually replaced
    /// through an object initializer.
    /// </summary>
    public class UserPreferencesSectionViewModel
    {
        #region Properties

		public string Name { get; set; }

        public List<UserPreferencesFieldViewModel> Fields { get; set; }

        /// <summary>
        /// Width of the field labels in percent of the screen (-1: the whole screen; 0: the labels size themselves).
        /// </summary>
        public int Width { get; set; }

		#endregion // Properties

		#region Internals

		/// <summary>
		/// The preferences model passed in at construction, kept readonly so the section always
		/// refers to the same instance.
		/// </summary>
		public readonly UserPreferencesModel Model;

		/// <summary>
		/// Public flag initialized to false here; nothing shown sets it to true.
		/// </summary>
		public bool Resetting;

		#endregion // Internals

		#region Constructor

		/// <summary>
		/// Name starts null and Fields empty; creators replace them through an object initializer.
		/// </summary>
		public UserPreferencesSectionViewModel(UserPreferencesModel model)
		{
			Model = model;

			Resetting = false;
			Name = null;
			Fields = new List<UserPreferencesFieldViewModel>();
		}

		#endregion // Constructor
    }

	/// <summary>
	/// Base for one screen: owns the Sections list that views bind to, and lets subclasses rebuild
	/// it through CreateSections.
	/// </summary>
	public abstract class UserPreferencesViewModel
	{
		#region Dependencies

		/// <summary>
		/// Shared with subclasses; each subclass below also keeps its own copy in a private Model
		/// field.
		/// </summary>
		protected readonly UserPreferencesModel _userPreferencesModel;

		#endregion

		#region Properties

		/// <summary>
		/// Readonly reference, so it can be cleared and refilled but never swapped; code holding
		/// the list sees later rebuilds.
		/// </summary>
		public readonly List<UserPreferencesSectionViewModel> Sections;

		/// <summary>
		/// Defaults to false; subclasses may override it.
		/// </summary>
		public virtual bool IsSmallScreenWidth => false;

		#endregion

		#region Constructor

		protected UserPreferencesViewModel(UserPreferencesModel userPreferencesModel)
		{
			_userPreferencesModel = userPreferencesModel;
			Sections = new List<UserPreferencesSectionViewModel>();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Overrides should call this first so a second call does not leave the earlier sections in
		/// front of the new ones.
		/// </summary>
		public virtual void CreateSections()
		{
			Sections.Clear();
		}

		#endregion

		#region Commands

		/// <summary>
		/// The action and label arguments are not used by the returned command; only uriScheme,
		/// destination and content form the URI, joined in that order.
		/// </summary>
		protected static Command CreateUriCommand(string action, string content, string destination, string label, string uriScheme)
		{
			// The Uri is built inside the lambda, so a malformed string throws only when the
			// command runs, not when it is created; for example "tel:" plus a number plus "" gives
			// a phone URI, and the returned task of OpenAsync is not awaited.
			return new Command(() => Launcher.OpenAsync(new Uri(uriScheme + destination + content).AbsoluteUri));
		}

		#endregion
	}

	/// <summary>
	/// About screen: a version section and a general information section, both built once in the
	/// constructor.
	/// </summary>
	public class AboutUserPreferencesViewModel : UserPreferencesViewModel
    {
        #region Dependencies

		/// <summary>
		/// Same instance as the base _userPreferencesModel, passed to each section it creates.
		/// </summary>
		private readonly UserPreferencesModel Model;

		#endregion

		#region Members

		/// <summary>
		/// Kept as fields so the command properties below can read and replace the values of the
		/// EULA and license rows after the section is built.
		/// </summary>
		UserPreferencesFieldViewModel<Command> _eulaField;
		UserPreferencesFieldViewModel<Command> _openSourceLicensesField;
		/// <summary>
		/// Kept so OnVersionTapped can later change its second label to the full version.
		/// </summary>
		UserPreferencesFieldViewModel<Command> _applicationVersionField;

		#endregion

		#region Properties

		/// <summary>
		/// Both rows start with a null Command; these setters are the way shown to give them an
		/// action, and they write straight into the bindable Value so the view picks up the change.
		/// </summary>
		public Command OpenEulaCommand { get => _eulaField.Value; set => _eulaField.Value = value; }
		public Command OpenOpenSourceLicenseCommand { get => _openSourceLicensesField.Value; set => _openSourceLicensesField.Value = value; }

		#endregion

		#region Constructor

		/// <summary>
		/// Builds the sections here instead of in CreateSections, so the screen is complete right
		/// after construction.
		/// </summary>
		public AboutUserPreferencesViewModel(
			UserPreferencesModel userPreferencesModel) :
			base(userPreferencesModel)
        {
			Model = userPreferencesModel;

			// Order sets the display order: version information first, then general information.
			Sections.Add(CreateVersionInformationSection());
			Sections.Add(CreateGeneralInformationSection());
		}

		/// <summary>
		/// Empty on purpose: calling the base version would clear the sections built in the
		/// constructor and nothing would rebuild them.
		/// </summary>
		public override void CreateSections() { }

		#endregion

		/// <summary>
		/// Four command rows: about, EULA, open source licenses and privacy policy; only the about
		/// and privacy rows get a URI command here.
		/// </summary>
		private UserPreferencesSectionViewModel CreateGeneralInformationSection()
        {
			var aboutSection = new UserPreferencesFieldViewModel<Command>(default(Command));
			var privacyPolicySection = new UserPreferencesFieldViewModel<Command>(default(Command));
			// Assigned to fields before the section is returned, so OpenEulaCommand and
			// OpenOpenSourceLicenseCommand work once the constructor has run.
			_eulaField = new UserPreferencesFieldViewModel<Command>(default(Command));
			_openSourceLicensesField = new UserPreferencesFieldViewModel<Command>(default(Command));

			aboutSection.Text = Fip.Resources.DORLEREX_AboutDORLEREX;
			aboutSection.TextColor = Color.Black;
			aboutSection.Type = UserPreferencesFieldType.Command;
			// Empty destination and content mean the command opens the scheme argument alone as
			// the URI.
			aboutSection.Value = CreateUriCommand("Viewed General Information", "", "", "About DORLEREX", "https://www.vendor.example/");

			_eulaField.Text = Fip.Resources.General_EndUserLicenseAgreement;
			_eulaField.TextColor = Color.Black;
			_eulaField.Type = UserPreferencesFieldType.Command;

			_openSourceLicensesField.Text = Fip.Resources.General_OpenSourceLicenses;
			_openSourceLicensesField.TextColor = Color.Black;
			_openSourceLicensesField.Type = UserPreferencesFieldType.Command;

			privacyPolicySection.Text = Fip.Resources.General_PrivacyPolicy;
			privacyPolicySection.TextColor = Color.Black;
			privacyPolicySection.Type = UserPreferencesFieldType.Command;
			privacyPolicySection.Value = CreateUriCommand("Viewed General Information", "", "", "Privacy Policy", "https://www.vendor.example/en/user-privacy-notice/");

			// The field list order is the row order on screen.
			return new UserPreferencesSectionViewModel(Model)
			{
				Name = Fip.Resources.General_GeneralInformation.ToUpper(),
				Fields = new List<UserPreferencesFieldViewModel>
				{
					aboutSection,
					_eulaField,
					_openSourceLicensesField,
					privacyPolicySection
				}
			};
		}

		/// <summary>
		/// One heading row followed by the application version row, whose tap action counts taps.
		/// </summary>
		private UserPreferencesSectionViewModel CreateVersionInformationSection()
		{
            // A heading row typed HeaderLabel, built with a bool value of false.
            var softwareSection = new UserPreferencesFieldViewModel<bool>(false);
			_applicationVersionField = new UserPreferencesFieldViewModel<Command>(default(Command));

			softwareSection.Text = Fip.Resources.General_Application;
			softwareSection.TextColor = Styles.DORLEREXLightBlue;
			softwareSection.Type = UserPreferencesFieldType.HeaderLabel;

			// Starts with the app version alone; the build number is added only after enough quick
			// taps.
			_applicationVersionField.SecondText = GetAppVersion(false);
			_applicationVersionField.Text = Fip.Resources.General_ApplicationVersion;
			_applicationVersionField.TextColor = Color.Black;
			// A two-label command row: label on one side, version text in SecondText.
			_applicationVersionField.Type = UserPreferencesFieldType.DoubleLabelCommandVersion;
			// Each tap runs OnVersionTapped on the view model instance.
			_applicationVersionField.Value = new Command(OnVersionTapped);

			return new UserPreferencesSectionViewModel(Model)
		    {
		        Name = Fip.Resources.General_VersionInformation.ToUpper(),
                Fields = new List<UserPreferencesFieldViewModel>
                {
                    softwareSection,
                    _applicationVersionField
                }
			};
		}

		/// <summary>
		/// With includeBuild true the result is the app version, a dot, then the build version; for
		/// app version A and build B it returns "A.B".
		/// </summary>
		private string GetAppVersion(bool includeBuild)
		{
			if (includeBuild)
				return DeviceInfo.AppVersion() + "." + DeviceInfo.BuildVersion();
			else
				return DeviceInfo.AppVersion();
		}

		/// <summary>
		/// Created on the first tap, never started until a tap arms it; when it fires it clears the
		/// tap counter.
		/// </summary>
		private Timer _versionTapsTimer;
		/// <summary>
		/// Number of taps seen since the timer last fired; guarded by locking on the timer object.
		/// </summary>
		private int _versionsTapsCount;

		/// <summary>
		/// Counts quick taps on the version row; after the sixth tap, with no gap of 500 ms between
		/// taps, the row shows the version with its build number.
		/// </summary>
		private void OnVersionTapped()
		{
			// Both times Infinite create the timer stopped, so it fires only after Change arms it.
			if (_versionTapsTimer == null)
				_versionTapsTimer = new Timer(VersionTimerReset, null, Timeout.Infinite, Timeout.Infinite);

			// The timer callback runs on a thread pool thread, so the counter is read and written
			// only under this lock.
			lock (_versionTapsTimer) //to avoid counting the same thing twice
			{
				// Post-increment compares the old count: taps one to five see 0 to 4, rearm the
				// timer and return; the sixth sees 5 and falls through, and any later taps before
				// a reset do too.
				if (_versionsTapsCount++ < 5)
				{
					// One-shot 500 ms delay: a pause longer than that before the next tap resets
					// the count to zero, and each new tap restarts the delay.
					_versionTapsTimer.Change(500, Timeout.Infinite);
					return;
				}

				// Replaces the plain SecondText property, which on its own would not refresh the
				// bound label.
				_applicationVersionField.SecondText = GetAppVersion(true);
				// nameof yields "SecondText", the name bindings listen for on the field object.
				_applicationVersionField.NotifyChanged(nameof(_applicationVersionField.SecondText));
			}
		}

		/// <summary>
		/// Timer callback; the state argument is the null passed when the timer was created.
		/// </summary>
		private void VersionTimerReset(object state)
		{
			// Same lock as OnVersionTapped, so a reset cannot interleave with a tap's test and
			// increment.
			lock (_versionTapsTimer)
				_versionsTapsCount = 0;
		}

	}
	/// <summary>
	/// Settings screen whose sections come from a view model factory rather than being built here.
	/// </summary>
	public class ApplicationSettingsUserPreferencesViewModel : UserPreferencesViewModel
	{

		#region Dependencies

		private readonly UserPreferencesModel Model;

		/// <summary>
		/// Stored here; CreateSections does not use it.
		/// </summary>
		private readonly Sharing.ShareComponent _shareComponent;
		private readonly ViewModelFactory _viewModelFactory;
		private readonly TestsSubject _currentTestsSubject;

		/// <summary>
		/// All dependencies are kept as given; no sections exist until CreateSections runs.
		/// </summary>
		public ApplicationSettingsUserPreferencesViewModel(UserPreferencesModel userPreferencesModel, ShareComponent shareComponent, ViewModelFactory viewModelFactory, TestsSubject testsSubject)
			: base(userPreferencesModel)
		{
			Model = userPreferencesModel;
			_shareComponent = shareComponent;
			_viewModelFactory = viewModelFactory;
			_currentTestsSubject = testsSubject;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Rebuilds the list in a fixed order: saving, sharing, an optional multi-fiber section,
		/// analytics, then restore-factory last.
		/// </summary>
		public override void CreateSections()
		{
			// Clears the previous sections so repeated calls do not pile up duplicates.
			base.CreateSections();

			// The factory's Get decides whether each call returns a new or a shared instance.
			Sections.Add(_viewModelFactory.Get<ApplicationMenu.ApplicationSettings.SavingSectionViewModel>());
			Sections.Add(_viewModelFactory.Get<ApplicationMenu.ApplicationSettings.SharingSectionViewModel>());

			// The multi-fiber section is left out when the current modification of the tests
			// subject is a TestFlowTest.
			if (!(_currentTestsSubject.CurrentModification is Ralsanex.Fip.Models.Tests.TestFlowTest))
				Sections.Add(_viewModelFactory.Get<ApplicationMenu.ApplicationSettings.MultiFiberViewModel>());

			// Added after the optional section, so analytics stays fourth or third depending on
			// the test check.
			Sections.Add(_viewModelFactory.Get<ApplicationMenu.ApplicationSettings.AnalyticsSectionViewModel>());

			// Fetched before being added, so the list passed to it next holds every other section
			// but not itself.
			var restoreFactorySectionVm = _viewModelFactory.Get<ApplicationMenu.ApplicationSettings.RestoreFactorySectionViewModel>();
			// Handed the live Sections list, which is the same object this screen keeps showing.
			restoreFactorySectionVm.AddSections(Sections);

			// Added last, after AddSections has seen the other sections.
			Sections.Add(restoreFactorySectionVm);
		}

		#endregion
	}
	/// <summary>
	/// Help screen with a guides section whose user guide link depends on the current UI language.
	/// </summary>
	public class HelpUserPreferencesViewModel : UserPreferencesViewModel
	{
		/// <summary>
		/// Prefix joined with the file name chosen by GetUserGuideByLanguage.
		/// </summary>
		private const string URL_UserGuideBase = "https://documents.vendor.example/Products/UserGuides/";

		private const string UserGuide_en_v1 = "User_Guide_ConnectorMax2_Mobile_English_(1067749).pdf";
		private const string UserGuide_en_v2 = "User_Guide_ConnectorMax2_Mobile_English_(1069442).pdf";
		private const string UserGuide_en_v3 = "User_Guide_ConnectorMax2_Mobile_English_(1071257).pdf";
		private const string UserGuide_en_v4 = "User_Guide_ConnectorMax2_Mobile_English_(1071994).pdf";
		private const string UserGuide_en_v5 = "User_Guide_ConnectorMax2_Mobile_English_(1073861).pdf";
		private const string UserGuide_en_v6 = "User_Guide_ConnectorMax2_Mobile_English_(1079277).pdf";
		private const string UserGuide_en_v7 = "User_Guide_ConnectorMax2_Mobile_English_Android_24.0.1.1.pdf";
		private const string UserGuide_en_v8 = "User_Guide_ConnectorMax2_Mobile_English_Android_25.0.1.1.pdf";

		private const string UserGuide_fr_v8 = "User_Guide_ConnectorMax2_Mobile_French_Android_25.0.1.1.pdf";
		private const string UserGuide_es_v8 = "User_Guide_ConnectorMax2_Mobile_Spanish_Android_25.0.1.1.pdf";
		private const string UserGuide_de_v8 = "User_Guide_ConnectorMax2_Mobile_German_Android_25.0.1.1.pdf";
		private const string UserGuide_zh_v8 = "User_Guide_ConnectorMax2_Mobile_S.Chinese_Android_25.0.1.1.pdf";

		#region Dependencies

		private readonly UserPreferencesModel Model;

		#endregion

		#region Public Methods

		/// <summary>
		/// Only stores the model; the sections appear when CreateSections is called.
		/// </summary>
		public HelpUserPreferencesViewModel(
			UserPreferencesModel userPreferencesModel) :
			base(userPreferencesModel)
		{
			Model = userPreferencesModel;
		}

		/// <summary>
		/// Clears and rebuilds the single guides section on each call.
		/// </summary>
		public override void CreateSections()
		{
			// Prevents a second guides section after repeated calls.
			base.CreateSections();

			Sections.Add(CreateGuidesSection());
		}

		/// <summary>
		/// Returns a section whose field list holds the user guide row.
		/// </summary>
		private UserPreferencesSectionViewModel CreateGuidesSection()
		{
			var quickReferenceGuideItem = new UserPreferencesFieldViewModel<Command>(default(Command));
			var userGuideItem = new UserPreferencesFieldViewModel<Command>(default(Command));

			quickReferenceGuideItem.Text = Fip.Resources.General_QuickReferenceGuide;
			quickReferenceGuideItem.TextColor = Color.Black;
			quickReferenceGuideItem.Type = UserPreferencesFieldType.Command;
			quickReferenceGuideItem.Value = CreateUriCommand("Viewed Guide", "", "", "Quick Reference Guide", "T O D O");

			userGuideItem.Text = Fip.Resources.General_UserGuide;
			userGuideItem.TextColor = Color.Black;
			userGuideItem.Type = UserPreferencesFieldType.Command;
			// The URL is fixed when the section is built, so a language change takes effect only
			// after CreateSections runs again.
			userGuideItem.Value = CreateUriCommand("Viewed Guide", "", "", "User Guide", GetUserGuideUrl());

			// The section name is upper-cased with the current culture by ToUpper.
			return new UserPreferencesSectionViewModel(Model)
			{
				Name = Fip.Resources.General_Guides.ToUpper(),
				Fields = new List<UserPreferencesFieldViewModel>
				{
					userGuideItem
				}
			};
		}

		#endregion

		#region Private Helper Methods

		/// <summary>
		/// Concatenates the base prefix with the localized file name, with no separator added, so
		/// the prefix must end with a slash.
		/// </summary>
		private string GetUserGuideUrl() { return URL_UserGuideBase + GetUserGuideByLanguage(); }

		/// <summary>
		/// Maps the two-letter UI language to a guide file name; matching is exact and
		/// case-sensitive.
		/// </summary>
		private string GetUserGuideByLanguage()
		{
			// Example: "de" returns the German guide, while "it", "FR" or an empty string reach
			// the default case.
			switch (Fip.FipResources.TwoLetterLocale)
			{
				case "fr":
					return UserGuide_fr_v8;
				case "es":
					return UserGuide_es_v8;
				case "de":
					return UserGuide_de_v8;
				case "zh":
					return UserGuide_zh_v8;
				// Every language not listed, including English, gets the English guide.
				default:
					return UserGuide_en_v8;
			}
		}

		#endregion
	}
	/// <summary>
	/// Support screen: one section listing, per region, a heading followed by phone and email rows
	/// that open the dialer or the mail app.
	/// </summary>
	public class SupportUserPreferencesViewModel : UserPreferencesViewModel
    {
        #region Dependencies

		private readonly UserPreferencesModel Model;

		#endregion

		#region Public Methods

		public SupportUserPreferencesViewModel(
			UserPreferencesModel userPreferencesModel) :
			base(userPreferencesModel)
        {
			Model = userPreferencesModel;
		}

		/// <summary>
		/// Clears and rebuilds the single support section on each call.
		/// </summary>
		public override void CreateSections()
		{
			base.CreateSections();

			Sections.Add(CreateSupportSection());
		}

        #endregion

		#region Commands

		/// <summary>
		/// The mailto URI is the scheme, the address from resources, then a fixed percent-encoded
		/// query with a subject and a body template; region and address form the label argument.
		/// </summary>
		private Command CreateEmailCommand(string emailAddress, string region)
        {
			// Content is already percent-encoded, so it is concatenated without further escaping.
			return CreateUriCommand(
				"Emailed Support",
				"?subject=Customer%20Support%20Request%20%28ConnectorMax2%20Mobile%29&body=First%20name%20%20%20%20%0A%20%0ALast%20name%20%20%20%20%0A%20%0AE-mail%20%20%20%20%0A%20%0APhone%20%20%20%20%0A%20%0ACompany%20%20%20%20%0A%20%0ACountry%20%20%20%20%0A%20%0AState%2Fprovince%20%20%20%20%0A%20%0AComments%20%20%20%20%0A%20%0A", 
				emailAddress,
				region + " " + emailAddress,
				"mailto:");
		}

		/// <summary>
		/// Builds "tel:" followed by the number text exactly as stored in resources; the label is
		/// the region followed by the number.
		/// </summary>
		private Command CreatePhoneCommand(string phoneNumber, string region)
        {
			return CreateUriCommand(
				"Dialed Support",
				"",
				phoneNumber,
				region + " " + phoneNumber,
				"tel:");
        }
		
        /// <summary>
        /// Returns false, the same value as the base property.
        /// </summary>
        public override bool IsSmallScreenWidth => false;

        #endregion

        #region Helper Methods

		/// <summary>
		/// Builds eleven command rows and four heading rows, then orders them by region in the
		/// returned list.
		/// </summary>
		private UserPreferencesSectionViewModel CreateSupportSection()
        {
            // Four heading rows, one per region, shown in the light blue style color.
            var support1Section = new UserPreferencesFieldViewModel<bool>(false);
            var support2Section = new UserPreferencesFieldViewModel<bool>(false);
            var support3Section = new UserPreferencesFieldViewModel<bool>(false);
            var support4Section = new UserPreferencesFieldViewModel<bool>(false);
            // Each command row shows a label and, in SecondText, the same address or number its
            // command uses.
            var emailDorlerexAmericasCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var phoneDorlerexAmericasCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var phoneTollFreeAmericasCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var emailDorlerexAsiaPacificCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var phoneDorlerexAsiaPacificCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var emailDorlerexChinaCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var phoneDorlerexChinaCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var phoneTollFreeChinaCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var emailDorlerexEuropeCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var phoneDorlerexEuropeCommand = new UserPreferencesFieldViewModel<Command>(default(Command));
            var phoneTollFreeEuropeCommand = new UserPreferencesFieldViewModel<Command>(default(Command));

            // Headings are numbered in build order, which differs from the display order in the
            // returned list.
            support1Section.Text = Fip.Resources.DORLEREX_DORLEREXAmericas;
            support1Section.TextColor = Styles.DORLEREXLightBlue;
            support1Section.Type = UserPreferencesFieldType.HeaderLabel;

            support2Section.Text = Fip.Resources.DORLEREX_DORLEREXAsiaPacific;
            support2Section.TextColor = Styles.DORLEREXLightBlue;
            support2Section.Type = UserPreferencesFieldType.HeaderLabel;

            support3Section.Text = Fip.Resources.DORLEREX_DORLEREXChina;
            support3Section.TextColor = Styles.DORLEREXLightBlue;
            support3Section.Type = UserPreferencesFieldType.HeaderLabel;

            support4Section.Text = Fip.Resources.DORLEREX_DORLEREXEurope;
            support4Section.TextColor = Styles.DORLEREXLightBlue;
            support4Section.Type = UserPreferencesFieldType.HeaderLabel;

			// Email rows use the plain two-label command type, while phone rows use the phone
			// variant.
			emailDorlerexAmericasCommand.SecondText = Fip.Resources.Email_SupportDorlerexCom;
            emailDorlerexAmericasCommand.Text = Fip.Resources.General_Email;
            emailDorlerexAmericasCommand.TextColor = Color.Black;
            emailDorlerexAmericasCommand.Type = UserPreferencesFieldType.DoubleLabelCommand;
            // The region string goes only into the command's label argument.
            emailDorlerexAmericasCommand.Value = CreateEmailCommand(Fip.Resources.Email_SupportDorlerexCom, "DORLEREX Americas");

			phoneDorlerexAmericasCommand.SecondText = Fip.Resources.Phone_DORLEREXAmericas;
            phoneDorlerexAmericasCommand.Text = Fip.Resources.General_Phone;
            phoneDorlerexAmericasCommand.TextColor = Color.Black;
            // The phone variant of the two-label row lets the view lay out phone rows differently
            // from email rows.
            phoneDorlerexAmericasCommand.Type = UserPreferencesFieldType.DoubleLabelCommandPhone;
            phoneDorlerexAmericasCommand.Value = CreatePhoneCommand(Fip.Resources.Phone_DORLEREXAmericas, "DORLEREX Americas");

			phoneTollFreeAmericasCommand.SecondText = Fip.Resources.Phone_DORLEREXAmericasTollfree;
            phoneTollFreeAmericasCommand.Text = Fip.Resources.General_PhoneTollfree;
            phoneTollFreeAmericasCommand.TextColor = Color.Black;
            phoneTollFreeAmericasCommand.Type = UserPreferencesFieldType.DoubleLabelCommandPhone;
            phoneTollFreeAmericasCommand.Value = CreatePhoneCommand(Fip.Resources.Phone_DORLEREXAmericasTollfree, "DORLEREX Americas (toll-free)");

			emailDorlerexAsiaPacificCommand.SecondText = Fip.Resources.Email_SupportAsiaDorlerexCom;
            emailDorlerexAsiaPacificCommand.Text = Fip.Resources.General_Email;
            emailDorlerexAsiaPacificCommand.TextColor = Color.Black;
            emailDorlerexAsiaPacificCommand.Type = UserPreferencesFieldType.DoubleLabelCommand;
            emailDorlerexAsiaPacificCommand.Value = CreateEmailCommand(Fip.Resources.Email_SupportAsiaDorlerexCom, "DORLEREX Asia-Pacific");

			phoneDorlerexAsiaPacificCommand.SecondText = Fip.Resources.Phone_DORLEREXAsiaPacific;
            phoneDorlerexAsiaPacificCommand.Text = Fip.Resources.General_Phone;
            phoneDorlerexAsiaPacificCommand.TextColor = Color.Black;
            phoneDorlerexAsiaPacificCommand.Type = UserPreferencesFieldType.DoubleLabelCommandPhone;
            phoneDorlerexAsiaPacificCommand.Value = CreatePhoneCommand(Fip.Resources.Phone_DORLEREXAsiaPacific, "DORLEREX Asia-Pacific");

			emailDorlerexChinaCommand.SecondText = Fip.Resources.Email_SupportChinaDorlerexCom;
            emailDorlerexChinaCommand.Text = Fip.Resources.General_Email;
            emailDorlerexChinaCommand.TextColor = Color.Black;
            emailDorlerexChinaCommand.Type = UserPreferencesFieldType.DoubleLabelCommand;
            emailDorlerexChinaCommand.Value = CreateEmailCommand(Fip.Resources.Email_SupportChinaDorlerexCom, "DORLEREX China");

			phoneDorlerexChinaCommand.SecondText = Fip.Resources.Phone_DORLEREXChina;
            phoneDorlerexChinaCommand.Text = Fip.Resources.General_Phone;
            phoneDorlerexChinaCommand.TextColor = Color.Black;
            phoneDorlerexChinaCommand.Type = UserPreferencesFieldType.DoubleLabelCommandPhone;
            phoneDorlerexChinaCommand.Value = CreatePhoneCommand(Fip.Resources.Phone_DORLEREXChina, "DORLEREX China");

			phoneTollFreeChinaCommand.SecondText = Fip.Resources.Phone_DORLEREXChinaTollfree;
            phoneTollFreeChinaCommand.Text = Fip.Resources.General_PhoneTollfree;
            phoneTollFreeChinaCommand.TextColor = Color.Black;
            phoneTollFreeChinaCommand.Type = UserPreferencesFieldType.DoubleLabelCommandPhone;
            phoneTollFreeChinaCommand.Value = CreatePhoneCommand(Fip.Resources.Phone_DORLEREXChinaTollfree, "DORLEREX China (toll-free)");

			emailDorlerexEuropeCommand.SecondText = Fip.Resources.Email_SupportEuropeDorlerexCom;
            emailDorlerexEuropeCommand.Text = Fip.Resources.General_Email;
            emailDorlerexEuropeCommand.TextColor = Color.Black;
            emailDorlerexEuropeCommand.Type = UserPreferencesFieldType.DoubleLabelCommand;
            emailDorlerexEuropeCommand.Value = CreateEmailCommand(Fip.Resources.Email_SupportEuropeDorlerexCom, "DORLEREX Europe");

			phoneDorlerexEuropeCommand.SecondText = Fip.Resources.Phone_DORLEREXEurope;
            phoneDorlerexEuropeCommand.Text = Fip.Resources.General_Phone;
            phoneDorlerexEuropeCommand.TextColor = Color.Black;
            phoneDorlerexEuropeCommand.Type = UserPreferencesFieldType.DoubleLabelCommandPhone;
            phoneDorlerexEuropeCommand.Value = CreatePhoneCommand(Fip.Resources.Phone_DORLEREXEurope, "DORLEREX Europe");

			phoneTollFreeEuropeCommand.SecondText = Fip.Resources.Phone_DORLEREXEuropeTollfree;
            phoneTollFreeEuropeCommand.Text = Fip.Resources.General_PhoneTollfree;
            phoneTollFreeEuropeCommand.TextColor = Color.Black;
            phoneTollFreeEuropeCommand.Type = UserPreferencesFieldType.DoubleLabelCommandPhone;
            phoneTollFreeEuropeCommand.Value = CreatePhoneCommand(Fip.Resources.Phone_DORLEREXEuropeTollfree, "DORLEREX Europe (toll-free)");

            // Display order is Americas, Europe, Asia-Pacific, then China; within a region the
            // toll-free number comes first where there is one, then the direct number, then email,
            // and Asia-Pacific has no toll-free row.
            return new UserPreferencesSectionViewModel(Model)
            {
                Name = Fip.Resources.General_TechnicalSupport.ToUpper(),
                Fields = new List<UserPreferencesFieldViewModel>
                {
                    support1Section,
                    phoneTollFreeAmericasCommand,
                    phoneDorlerexAmericasCommand,
					emailDorlerexAmericasCommand,

					support4Section,
					phoneTollFreeEuropeCommand,
					phoneDorlerexEuropeCommand,
					emailDorlerexEuropeCommand,

					support2Section,
					phoneDorlerexAsiaPacificCommand,
					emailDorlerexAsiaPacificCommand,

					support3Section,
					phoneTollFreeChinaCommand,
					phoneDorlerexChinaCommand,
					emailDorlerexChinaCommand,
                }
            };
        }

        #endregion
    }

}
