/*
 * Edits the analysis settings of the selected test configuration and writes them back on Save. The
 * constructor builds a model from a Clone of the current modification's selected config and the
 * StopOnFirstFail preference, then wraps that model in an AnalysisConfigurationViewModel built
 * with capability flags. Each update-count notification from that child replaces the model with
 * its saved model and marks the state dirty. Save copies the model's fields into the shared
 * TestConfigurations and the user preferences and persists them, returning false when nothing
 * changed.
 */
using System.ComponentModel;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.UserPreferences;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class AnalysisConfigurationEditionViewModel : BaseViewModel
    {
        private AnalysisConfigurationModel _model;
        public static readonly string PropertyAnalysisConfigurationModel = "AnalysisConfigurationModel";
        private readonly IUserPreferencesStorage _userPreferences;
        protected readonly TestsSubject TestsSubject;
        private readonly UserPreferencesViewModel _userPreferencesViewModel;

        /// <summary>
        /// Set by model updates from the child view model and by UpdateSelectedTestConfigKey, and
        /// cleared only after SaveProtected has persisted.
        /// </summary>
        protected bool Dirty { get; private set; }

        /// <summary>
        /// Derives the flags from the connection and from the subject's MF compatibility, then
        /// delegates to the protected constructor.
        /// </summary>
        public AnalysisConfigurationEditionViewModel(ConnectionInfo connectionInfo, TestsSubject testsSubject, IUserPreferencesStorage userPreferences, UserPreferencesViewModel userPreferencesViewModel) : 
            this(testsSubject, userPreferences, GetFlags(connectionInfo, testsSubject), userPreferencesViewModel)
        {

        }
        protected AnalysisConfigurationEditionViewModel(TestsSubject testsSubject, IUserPreferencesStorage userPreferences, AnalysisConfigurationViewModel.Flags flags, UserPreferencesViewModel userPreferencesViewModel)
        {
            TestsSubject = testsSubject;
            _userPreferences = userPreferences;
            _userPreferencesViewModel = userPreferencesViewModel;

            // _model must be set before the child view model is built, because the
            // AnalysisConfigurationModel property passed to it reads _model.
            _model = GetModel(testsSubject, userPreferences);
            var testConfigs = TestsSubject.CurrentModification.TestConfigurations.TestConfigs;
            AnalysisConfiguration = new AnalysisConfigurationViewModel(AnalysisConfigurationModel, testConfigs, flags);
            AnalysisConfiguration.PropertyChanged += AnalysisConfigurationOnPropertyChanged;
        }

        private void AnalysisConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the update-count property triggers a copy of the saved model; other property
            // changes of the child are ignored.
            if (e.PropertyName == AnalysisConfigurationViewModel.PropertyUpdateCount)
            {
                AnalysisConfigurationModel = AnalysisConfiguration.GetSavedModel();
                Dirty = true;
            }
        }

        protected AnalysisConfigurationModel AnalysisConfigurationModel
        {
            get { return _model; }
            private set { ChangeProperty(PropertyAnalysisConfigurationModel, value, ref _model); }
        }

        public AnalysisConfigurationViewModel AnalysisConfiguration { get; private set; }

        /// <summary>
        /// Returns true only when pending changes were written; a clean state writes nothing, so a
        /// second call right after a save returns false.
        /// </summary>
        public virtual bool Save()
        {
            if (Dirty)
            {
                SaveProtected();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the key for the pair built from the model's connector, mode and polish; when
        /// the pair is absent, TryGetValue sets key to null, not to the empty string.
        /// </summary>
        protected string GetSelectedTestConfigKey()
        {
            var key = string.Empty;
            TestsSubject.CurrentModification.TestConfigurations.SelectedTestConfigKeys.TryGetValue(GetSelectedTestConfigPair(), out key);
            return key;
        } 

        /// <summary>
        /// Writes into the map of the TestConfigurations passed in; the indexer adds the pair or
        /// replaces its key, and Dirty makes the next Save persist the change.
        /// </summary>
        protected void UpdateSelectedTestConfigKey(TestConfigurationsBase testConfigurations, ITestConfig testConfig)
        {
            var pair = GetSelectedTestConfigPair();
            testConfigurations.SelectedTestConfigKeys[pair] = testConfig.Key;
            Dirty = true;
        }

        protected void SaveProtected()
        {
            var testConfigs = TestsSubject.CurrentModification.TestConfigurations;
            // The branch depends on the connector of the stored selected config, not on the edited
            // model; for SF only the tip is written.
            if (testConfigs.SelectedTestConfig.Connector.IsSf() )
            {
                // The model's tip is kept only for APC polish; any other polish stores Tip.UPC.
                testConfigs.SelectedTip = _model.Polish == PolishingType.APC ? _model.Tip : Ralsanex.Fip.Models.Tip.UPC;
            }
            else
            {
                testConfigs.SelectedConnectorSubType = _model.ConnectorSub;
                testConfigs.SelectedFiberArrangement = _model.FiberArrangement;
                testConfigs.SelectedKeyOrientation = _model.IsKeyUp;
                // Polarity and continuity are copied only for arrangements with 12 fibers per
                // line; otherwise both are forced off, and PolarityExpected keeps its stored
                // value.
                if (_model.FiberArrangement.GetFibersPerLine() == 12)
                {
                    testConfigs.PolarityAnalysis = _model.PolarityAnalysis;
                    testConfigs.PolarityExpected = _model.PolarityExpected;
                    testConfigs.ContinuityAnalysis = _model.ContinuityAnalysis;
                }
                else
                {
                    testConfigs.PolarityAnalysis = false;
                    testConfigs.ContinuityAnalysis = false;
                }
                // Pushes StopOnFirstFail to both the storage and the preferences view model so
                // that the two hold the same value.
                refreshStorOnFirstFailUserPref();
                testConfigs.InspectionAnalysis = _model.InspectionAnalysis;
            }
            // Persists once after all fields are set, then clears Dirty so that a repeated Save
            // returns false.
            testConfigs.Save();
            Dirty = false;
        }


        protected void refreshStorOnFirstFailUserPref() {
            _userPreferences.ChangeStopOnFirstFail(_model.StopOnFirstFail);
            _userPreferencesViewModel.StopOnFirstFail = _model.StopOnFirstFail;
        }

        protected static AnalysisConfigurationViewModel.Flags GetFlags(ConnectionInfo connectionInfo, TestsSubject testsSubject)
        {
            var flags = AnalysisConfigurationViewModel.Flags.None;

            // Both MF flags are always set together here and are never set one without the other.
            if (testsSubject.CurrentModification.TestConfigurations.MfCompatibility != MfCompatibility.None)
            {
                flags |= AnalysisConfigurationViewModel.Flags.MfSupported;
                flags |= AnalysisConfigurationViewModel.Flags.UseMfAsOneType;
            }

            // Without a valid handle the check short-circuits before FipHandle is read, and
            // continuity support is granted by default.
            if (!connectionInfo.FipHandleIsValid() || connectionInfo.FipHandle.Compatibility.PolarityContinuity)
            {
                flags |= AnalysisConfigurationViewModel.Flags.SupportContinuity;
            }

            // Same pattern: editing the analysis is allowed when there is no valid handle or when
            // the device reports SupportAnalysis.
            if (!connectionInfo.FipHandleIsValid() || connectionInfo.FipHandle.Capability.SupportAnalysis)
            {
                flags |= AnalysisConfigurationViewModel.Flags.CanEditAnalysis;
            }

            return flags;
        }

        /// <summary>
        /// Builds the key from three parts. Example: MF_APC with multimode and APC polish gives Mf
        /// + Mm + APC = MfMmAPC, and SF with single mode and another polish gives SfSm. MF and
        /// MF_APC share Mf, and any connector not listed, SF included, falls to Sf.
        /// </summary>
        private string GetSelectedTestConfigPair()
        {
            var pair = string.Empty;
            switch (_model.Connector)
            {
                case ConnectorType.MF:
                case ConnectorType.MF_APC:
                    pair = "Mf";
                    break;
                case ConnectorType.TR:
                    pair = "Tr";
                    break;
                case ConnectorType.MFTR:
                    pair = "MfTr";
                    break;
                default:
                    pair = "Sf";
                    break;
            }
            // Every mode other than Multimode counts as Sm.
            if (_model.Mode == FiberType.Multimode)
            {
                pair += "Mm";
            }
            else
            {
                pair += "Sm";
            }
            if (_model.Polish == PolishingType.APC)
            {
                pair += "APC";
            }

            return pair;
        }


        private static AnalysisConfigurationModel GetModel(TestsSubject testsSubject, IUserPreferencesStorage userPreferences)
        {
            return new AnalysisConfigurationModel(testsSubject.CurrentModification.TestConfigurations.SelectedTestConfig.Clone(), userPreferences.UserPreferencesModel.StopOnFirstFail);
        }

    }
}
