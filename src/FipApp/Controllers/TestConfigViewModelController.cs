/*
 * Keeps a set of configuration picker view models in step with the current test's
 * TestConfigurations and with the application state. Picker selections are written into
 * TestConfigurations, and its change notifications come back through RefreshTestConfiguration with
 * a DirtyFlags mask naming which pickers to reload; that call may run ChangeTestConfigCommand and
 * then saves. Application state changes, interaction lock changes and measure info changes go
 * through Refresh, which recomputes enabled and visible state. TestConfigurations is replaced
 * whenever the bound test object or its state changes, and the change handler is moved from the
 * old instance to the new one.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using FipApp.States;

namespace FipApp.Controllers;

internal class TestConfigViewModelController : NotifierObject
{
    #region Attribute
    /// <summary>
    /// Source of the commands run here; its InteractionsLocked flag also turns off every picker.
    /// </summary>
    protected readonly CommandFactory CommandFactory;

    protected readonly UserPreferencesModel UserPreferences;
    private readonly IMeasureInfo _measureInfo;

    /// <summary>
    /// Null until RefreshTestConfiguration() takes it from _testsBinder.CurrentTest. The picker
    /// handlers and RefreshTestConfiguration(DirtyFlags) read it without a null check, so they
    /// expect a test to have been bound first.
    /// </summary>
    protected TestConfigurationsBase? TestConfigurations;
    private readonly StatesBinder _statesBinder;

    private readonly TestsBinder _testsBinder;
    #endregion

    #region Properties
    public TestConfigPickerViewModel TestConfigPickerViewModel { get; private set; }
    public ConnectorTypePickerViewModel ConnectorTypePickerViewModel { get; private set; }
    public ConnectorSubTypePickerViewModel ConnectorSubTypePickerViewModel { get; private set; }
    public TipPickerViewModel TipPickerViewModel { get; private set; }
    public FiberTypePickerViewModel FiberTypePickerViewModel { get; private set; }
    public KeyOrientationPickerViewModel KeyOrientationPickerViewModel { get; private set; }
    public FiberArrangementPickerViewModel FiberArrangementPickerViewModel { get; private set; }

    /// <summary>
    /// True only in the LiveVideo state; every other state, including Disconnected, gives false.
    /// </summary>
    public bool IsInLiveViewMode => _statesBinder.CurrentStates.ApplicationState == ApplicationState.LiveVideo;
    #endregion


    public TestConfigViewModelController(
        ViewModelFactory viewModelFactory,
        CommandFactory commandFactory,
        IMeasureInfo measureInfo,
        UserPreferencesModel userPreferences,
        TestsBinder testsBinder,
        StatesBinder statesBinder)
    {
        // Pickers are created and their handlers attached before the binders are initialized, so
        // any callback from a binder finds every picker ready.
        CommandFactory = commandFactory;
        TestConfigPickerViewModel = viewModelFactory.GetViewModel<TestConfigPickerViewModel>();
        
        UserPreferences = userPreferences;
        _testsBinder = testsBinder;
        _measureInfo = measureInfo;

        _statesBinder = statesBinder;
      
        ConnectorTypePickerViewModel = viewModelFactory.GetViewModel<ConnectorTypePickerViewModel>();
        ConnectorSubTypePickerViewModel = viewModelFactory.GetViewModel<ConnectorSubTypePickerViewModel>();
        FiberTypePickerViewModel = viewModelFactory.GetViewModel<FiberTypePickerViewModel>();
        TipPickerViewModel = viewModelFactory.GetViewModel<TipPickerViewModel>();
        KeyOrientationPickerViewModel = viewModelFactory.GetViewModel<KeyOrientationPickerViewModel>();
        FiberArrangementPickerViewModel = viewModelFactory.GetViewModel<FiberArrangementPickerViewModel>();
        

        ConnectorTypePickerViewModel.PropertyChanged += OnConnectorTypePickerViewModelPropertyChanged;
        FiberTypePickerViewModel.PropertyChanged += FiberTypePickerViewModel_PropertyChanged;
        ConnectorSubTypePickerViewModel.PropertyChanged += OnConnectorSubTypePickerViewModelPropertyChanged;
        TipPickerViewModel.PropertyChanged += OnTipPickerViewModelPropertyChanged;
        KeyOrientationPickerViewModel.PropertyChanged += OnKeyOrientationPickerViewModelPropertyChanged;
        FiberArrangementPickerViewModel.PropertyChanged += OnFiberArrangementPickerViewModelPropertyChanged;
        _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        CommandFactory.PropertyChanged += CommandFactoryOnPropertyChanged;

        // Overload resolution picks the ApplicationStates version of SubjectChange here, and the
        // FipTest version in the call below.
        _statesBinder.Initialize(SubjectChange);

        _testsBinder.Initialize(CurrentTestOnPropertyChanged, SubjectChange);
    }

    /// <summary>
    /// Connector and fiber type pickers are always shown. When no configuration is selected, the
    /// other pickers keep whatever visibility they had. A connector outside the two cases below
    /// changes nothing further.
    /// </summary>
    protected void RefreshVisibility()
    {
        ConnectorTypePickerViewModel.IsVisible = true;
        FiberTypePickerViewModel.IsVisible = true;
        if(TestConfigurations == null || TestConfigurations.SelectedTestConfig == null)
        {
            return;
        }

        var connector = TestConfigurations.SelectedTestConfig.Connector;
        switch (connector)
        {
            case  ConnectorType.Sm or  ConnectorType.Vt:
                {
                    ConnectorSubTypePickerViewModel.IsVisible = false;
                    FiberArrangementPickerViewModel.IsVisible = false;
                    KeyOrientationPickerViewModel.IsVisible = false;
                    // On Sm or Vt the tip picker shows only for the two multimode fiber types; for
                    // example, UpcMultimode shows it and any single mode type hides it.
                    TipPickerViewModel.IsVisible =
                        FiberTypePickerViewModel.GetSelectedViewModel().FiberType == UiFiberType.UpcMultimode
                        || FiberTypePickerViewModel.GetSelectedViewModel().FiberType == UiFiberType.ApcMultiMode;

                    break;
                }

            case  ConnectorType.Mm or  ConnectorType.MTp or  ConnectorType.MpO:
                {
                    TipPickerViewModel.IsVisible = false;

                    ConnectorSubTypePickerViewModel.IsVisible = true;
                    FiberArrangementPickerViewModel.IsVisible = true;
                    // Uses the connector after UserPreferences.GetValidConnector, not the raw
                    // connector of the selected configuration.
                    KeyOrientationPickerViewModel.IsVisible = GetValidConnector().IsThreeCapture();
                    break;
                }
        }
    }

    private void CommandFactoryOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a change of the interaction lock triggers Refresh; other CommandFactory properties
        // are ignored.
        if(e.PropertyName == CommandFactory.PropertyInteractionsLocked)
        {
            Refresh();
        }
    }

    private void MeasureInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Any measure info property change recomputes the enabled state of these three pickers
        // only.
        RefreshSubTypeAndArrangementPickers(IsTestConfigModificationEnabled());
    }

    

    private void RefreshSubTypeAndArrangementPickers(bool testConfigModificationEnabled)
    {
        // Here fiber type, subtype and arrangement also need no measure to be waiting. Refresh
        // sets FiberTypePickerViewModel.IsEnabled just before calling this, so this value wins.
        // Example: Disconnected and unlocked but HasMeasureToProcess true leaves connector, tip
        // and orientation enabled and these three disabled.
        bool enable = testConfigModificationEnabled && !_measureInfo.HasMeasureToProcess();
        FiberTypePickerViewModel.IsEnabled = enable;   
        ConnectorSubTypePickerViewModel.IsEnabled = enable;
        FiberArrangementPickerViewModel.IsEnabled = enable;
    }

    private void SubjectChange(FipTest? oldTest, FipTest? newtTest)
    {
        // Only a different object instance rebinds; passing the same test again does nothing.
        if (!ReferenceEquals(oldTest, newtTest))
        {
            RefreshTestConfiguration();
        }
    }


    /// <summary>
    /// Runs Refresh on every state notification, even when the old and new states match.
    /// </summary>
    private void SubjectChange(ApplicationStates oldStates, ApplicationStates newStates)
    {  
        Refresh();
    }



    /// <summary>
    /// The lock is checked first and wins. Without it, editing is allowed only while Disconnected
    /// or in LiveVideo. Example: ConnectionInProgress gives false.
    /// </summary>
    private bool IsTestConfigModificationEnabled()
    {
        bool enable = true;
        var isInLiveVideo = _statesBinder.CurrentStates.ApplicationState == ApplicationState.LiveVideo;
        if (CommandFactory.InteractionsLocked)
        {
            enable = false;
        }
        else if (_statesBinder.CurrentStates.ApplicationState != ApplicationState.Disconnected && !isInLiveVideo)
        {
            enable = false;
        }

        return enable;
    }

    private void RefreshTestConfiguration()
    {
        if (TestConfigurations != null)
        {
            // Detaching first keeps events from a replaced TestConfigurations out of this
            // controller.
            TestConfigurations.PropertyChanged -= OnTestConfigurationsPropertyChanged;
        }

        TestConfigurations = _testsBinder.CurrentTest.TestConfigurations;

        // The full reload runs before the handler is attached, so property changes it raises on
        // the new instance do not come back through OnTestConfigurationsPropertyChanged.
        RefreshTestConfiguration(DirtyFlags.All);


        if (TestConfigurations != null)
        {
            TestConfigurations.PropertyChanged += OnTestConfigurationsPropertyChanged;
        }


        RefreshTestConfigList();
        Refresh();
    }
   
    /// <summary>
    /// Sets enabled and visible state first, and reloads picker contents only in the states checked
    /// below.
    /// </summary>
    private void Refresh()
    {
        var enable = IsTestConfigModificationEnabled();
        var isInLiveVideo = _statesBinder.CurrentStates.ApplicationState == ApplicationState.LiveVideo;

        ConnectorTypePickerViewModel.IsEnabled = enable;
        FiberTypePickerViewModel.IsEnabled = enable;
        TipPickerViewModel.IsEnabled = enable;
        KeyOrientationPickerViewModel.IsEnabled = enable;
        RefreshSubTypeAndArrangementPickers(enable);


        //if we are in liveview mode we need to refresh all of the test config, because on a disconnect event the
        //connection is destroyed before setting the application state to disconnected
        DirtyFlags dirtyFlags = DirtyFlags.None;
        // ConnectionInProgress also forces a full reload. Any other state refreshes only enabled
        // and visible state. A full mask never triggers ChangeTestConfigCommand, but it still
        // saves.
        if (_statesBinder.CurrentStates.ApplicationState == ApplicationState.ConnectionInProgress || isInLiveVideo)
        {
            dirtyFlags = DirtyFlags.All;
        }

        RefreshVisibility();
        if (dirtyFlags != DirtyFlags.None)
        {
            RefreshTestConfiguration(dirtyFlags);
        }
    }
    
    private void CurrentTestOnPropertyChanged(string propertyName)
    {
        // Only a change of the test's state property rebinds TestConfigurations.
        if (propertyName == FipTest.PropertyState)
        {
            RefreshTestConfiguration();
        }
    }   

    private void RefreshTestConfigList()
    {
        TestConfigPickerViewModel.Refresh(TestConfigurations);
    }

    private void OnTestConfigurationsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A changed list and a changed MfCompatibility both reload only the Connector group: the
        // config list, the connector picker and the fiber type picker.
        if(e.PropertyName == TestConfigurationsBase.PropertyTestConfigs)
        {
            RefreshTestConfiguration(DirtyFlags.Connector);
        }
        else if (e.PropertyName == TestConfigurationsBase.PropertySelectedTestConfig && TestConfigurations.SelectedTestConfig != null)
        {
            // Records the key from the connector and fiber type pickers' current selection. This
            // must run before the full reload below, which reloads those pickers.
            UpdateSelectedTestConfigKey(TestConfigurations, TestConfigurations.SelectedTestConfig);
            RefreshTestConfiguration(DirtyFlags.All);   
            RefreshVisibility();
        }
        else if (e.PropertyName == TestConfigurationsBase.PropertyMfCompatibility)
        {
            RefreshTestConfiguration(DirtyFlags.Connector);
        }
        else if (e.PropertyName == TestConfigurationsBase.PropertySelectedTip)
        {
            RefreshTestConfiguration(DirtyFlags.Tip);
        }
        else if (e.PropertyName == TestConfigurationsBase.PropertySelectedKeyOrientation)
        {
            RefreshTestConfiguration(DirtyFlags.Orientation);
        }
        else if (e.PropertyName == TestConfigurationsBase.PropertySelectedConnectorSubType)
        {
            // A subtype change reloads the arrangement picker as well.
            RefreshTestConfiguration(DirtyFlags.ConnectorSubType | DirtyFlags.Arrangement);
        }
        else if (e.PropertyName == TestConfigurationsBase.PropertySelectedFiberArrangement)
        {
            RefreshTestConfiguration(DirtyFlags.Arrangement);
        }

    }

    private ConnectorType GetValidConnector()
    {
        // Needs a selected configuration; the raw connector goes through UserPreferences before
        // use.
        return UserPreferences.GetValidConnector(TestConfigurations.SelectedTestConfig.Connector);
    }

    /// <summary>
    /// One bit for each picker group, combined with |. All is 0x1F; for example, ConnectorSubType |
    /// Arrangement is 0x12.
    /// </summary>
    [Flags]
    protected enum DirtyFlags
    {
        None = 0,
        Connector = 0x1,
        ConnectorSubType = 0x2,
        Tip = 0x4,
        Orientation = 0x8,
        Arrangement = 0x10,
        All = Connector | ConnectorSubType | Tip | Orientation | Arrangement
    }

    /// <summary>
    /// Does nothing, not even a save, when no configuration is selected. Each set bit reloads its
    /// pickers from the same TestConfigurations instance.
    /// </summary>
    private void RefreshTestConfiguration(DirtyFlags dirtyFlags)
    {
        var testDefinitions = TestConfigurations;
        var test_config = testDefinitions.SelectedTestConfig;
    
        if(test_config == null)
        {
            return;
        }

        // Each branch below overwrites this value, so the last branch that runs decides. Example:
        // ConnectorSubType | Arrangement on a connector where IsMf() is true ends true and runs
        // ChangeTestConfigCommand; with All every branch gives false.
        bool saveTestConfiguration = false;

        Log.LogInfo(this, $"RefreshTestConfiguration: {dirtyFlags.ToString()}");
        if ((dirtyFlags & DirtyFlags.Connector) != 0)
        {
            RefreshTestConfigList();

            // The valid connector is only logged; the pickers receive the whole
            // TestConfigurations.
            var connector = GetValidConnector();
            Log.LogInfo(this, $"Connector: {connector.ToString()}");
            ConnectorTypePickerViewModel.Refresh(testDefinitions);
            FiberTypePickerViewModel.Refresh(testDefinitions);
        }


        if ((dirtyFlags & DirtyFlags.Tip) != 0)
        {
            Log.LogInfo(this, $"Tip: {TestConfigurations.SelectedTip.ToString()}");
            TipPickerViewModel.Refresh(testDefinitions);
            // A tip change counts as a user edit only when Connector.IsSf() is true.
            saveTestConfiguration = test_config.Connector.IsSf() && dirtyFlags != DirtyFlags.All;
        }

        if ((dirtyFlags & DirtyFlags.ConnectorSubType) != 0)
        {
            
            Log.LogInfo(this, $"ConnectorSubType: {TestConfigurations.SelectedConnectorSubType.ToString()}");
            ConnectorSubTypePickerViewModel.Refresh(testDefinitions);
            saveTestConfiguration = test_config.Connector.IsMf() && dirtyFlags != DirtyFlags.All;

        }

        if((dirtyFlags & DirtyFlags.Orientation) != 0)
        {
            KeyOrientationPickerViewModel.Refresh(testDefinitions);
            saveTestConfiguration = test_config.Connector.IsMf() && dirtyFlags != DirtyFlags.All;
        }

        if ((dirtyFlags & DirtyFlags.Arrangement) != 0)
        {
            FiberArrangementPickerViewModel.Refresh(testDefinitions);
            saveTestConfiguration = test_config.Connector.IsMf() && dirtyFlags != DirtyFlags.All;
        }

        if (saveTestConfiguration)
        {
            //Test config refresh has been changed by user, not by the initialization of the UI.
            //Validate everything
            var command = CommandFactory.GetCommand<ChangeTestConfigCommand>();
            command.Execute(null);
        }

        //only save the test definitions if we refreshed a member of the test definition
        if (dirtyFlags != DirtyFlags.None)
        {
            // Saves for any mask other than None, whether or not the command ran.
            testDefinitions.Save();
        }
    }







    private void OnConnectorTypePickerViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A negative SelectedIndex means no selection and is ignored.
        if(e.PropertyName == PickerViewModel.PropertySelectedIndex && ConnectorTypePickerViewModel.SelectedIndex >= 0)
        {
            HandleConnectorChange();
        }    
    }
    
    private void FiberTypePickerViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == PickerViewModel.PropertySelectedIndex && FiberTypePickerViewModel.SelectedIndex >= 0)
        {
            // The connector is normalized with AsMfOneType, the same normalization p applies to
            // each stored configuration.
            var connector = ConnectorTypePickerViewModel.GetSelectedViewModel().Connector;
            var uiFiberType = FiberTypePickerViewModel.GetSelectedViewModel().FiberType;


            RefreshSelectedTestConfigFromConnector(connector.AsMfOneType(), uiFiberType);
        }
    }

    /// <summary>
    /// Looks for the configuration in three steps. First it takes the one whose key was remembered
    /// for this connector/fiber pair and that still matches. Next it takes the first matching one.
    /// Failing both, it starts over with SmUpc. SaveTestConfigCommand runs only when the selected
    /// key actually changes.
    /// </summary>
    private void RefreshSelectedTestConfigFromConnector(ConnectorType connector, UiFiberType uiFiberType)
    {
        var previous = TestConfigurations.SelectedTestConfig.Key;
        var key = GetSelectedTestConfigKey(connector, uiFiberType);


        bool p(ITestConfig tc)
        {
            return tc.Connector.AsMfOneType() == connector && tc.Mode.ToUiFiberType(tc.Polish) == uiFiberType; 
        }

        // GetSelectedTestConfigKey may return null or an empty string. Then this search finds a
        // match only if a configuration has that same key.
        var tc = TestConfigurations.TestConfigs.Find(tc => tc.Key == key && p(tc));
        if(tc == null)
        {   
            tc = TestConfigurations.TestConfigs.FirstOrDefault(p);
            if (tc == null)
            {
                //we could not find at least a connector / fiber type match. reset the fiber type
                RefreshSelectedTestConfigFromConnector(connector, UiFiberType.SmUpc);
                return;
            }

        }

        TestConfigurations.SelectedTestConfig = tc;
        var key2 = TestConfigurations.SelectedTestConfig.Key;
        if (previous != key2)
        {
            var command = CommandFactory.GetCommand<SaveTestConfigCommand>();
            command.Execute(null);
        }
    }

    private void HandleConnectorChange()
    {
        var connector = ConnectorTypePickerViewModel.GetSelectedViewModel().Connector;
        var fiberType = FiberTypePickerViewModel.GetSelectedViewModel().FiberType;
        // Picking the connector that is already selected, after normalization, asks nothing.
        if(TestConfigurations.SelectedTestConfig.Connector.AsMfOneType() == connector)
        {
            return;
        }
        var command = CommandFactory.GetCommand<AskToSaveDirtyMeasureAndSaveCommand>();

        // On No the connector picker is reloaded from the unchanged TestConfigurations. Any other
        // answer switches configuration using the fiber type read before the question was asked.
        command.OnAnswer = (answer) =>
        {
            if (answer == MessageType.No)
            {
                RefreshSelectedConnectorType();
            }
            else
            {
                RefreshSelectedTestConfigFromConnector(connector.AsMfOneType(), fiberType);
            }
        };
        command.Execute(null);
    }

    private void RefreshSelectedConnectorType()
    {
        ConnectorTypePickerViewModel.Refresh(TestConfigurations);
    }

    /// <summary>
    /// Remembers, for each connector/fiber pair, the key of the configuration last chosen,
    /// overwriting any earlier entry. It writes through the indexer, so SelectedTestConfigKeys must
    /// not be null.
    /// </summary>
    protected void UpdateSelectedTestConfigKey(TestConfigurationsBase testConfigurations, ITestConfig testConfig)
    {
        var connector = ConnectorTypePickerViewModel.GetSelectedViewModel().Connector;
        var ui_fiber = FiberTypePickerViewModel.GetSelectedViewModel().FiberType;
        var key = GetSelectedTestConfigPair(connector, ui_fiber);
        testConfigurations.SelectedTestConfigKeys[key] = testConfig.Key;
    }

    /// <summary>
    /// Returns an empty string when the dictionary is null. When the pair is missing, TryGetValue
    /// sets result to null, so the caller receives null.
    /// </summary>
    protected string GetSelectedTestConfigKey(ConnectorType connector, UiFiberType uiFiberType)
    {
        string result = string.Empty;
        if(TestConfigurations.SelectedTestConfigKeys != null)
        {
            //selected_test_configs can be null because this method is used by the refresh method contructor.
            TestConfigurations.SelectedTestConfigKeys.TryGetValue(GetSelectedTestConfigPair(connector, uiFiberType), out result!);
        }
        
        return result;
    }

    /// <summary>
    /// The result joins a connector group, a mode and an optional APC suffix. Example: MTp with a
    /// multimode APC fiber type gives "MfTrMmAPC". Sm, or any connector not listed, with a non-APC
    /// single mode type gives "SfSm".
    /// </summary>
    private string GetSelectedTestConfigPair(ConnectorType connector, UiFiberType uiFiberType)
    {
        string result = string.Empty;
        switch(connector)
        {
            case ConnectorType.Mm:
            case ConnectorType.MpO:
                result = "Mf";
                break;
            case ConnectorType.Vt:
                result = "Tr";
                break;
            case ConnectorType.MTp:
                result = "MfTr";
                break;
            default:
                result = "Sf";
                break;
        }

        //mode       
        var mode = uiFiberType.Mode();
        if (mode == FiberType.Multimode)
        {
            result += "Mm";
        }
        else
        {
            // Every mode other than Multimode is written as "Sm".
            result += "Sm";
        }

        var polish = uiFiberType.Polish();
        if(polish == PolishingType.APC)
        {
            result += "APC";
        }

        return result;
    }
    
    private void OnConnectorSubTypePickerViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == PickerViewModel.PropertySelectedIndex && ConnectorSubTypePickerViewModel.SelectedIndex >= 0)
        {
            // Only writes the selection into TestConfigurations. The matching Property*
            // notification from TestConfigurations, handled in
            // OnTestConfigurationsPropertyChanged, reloads the picker group. The three handlers
            // below follow the same pattern.
            TestConfigurations.SelectedConnectorSubType = ConnectorSubTypePickerViewModel.GetSelectedViewModel().ConnectorSub;
        }
    }

    private void OnTipPickerViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == PickerViewModel.PropertySelectedIndex && TipPickerViewModel.SelectedIndex >= 0)
        {
            TestConfigurations.SelectedTip = TipPickerViewModel.GetSelectedViewModel().Tip;
        }
    }

    private void OnKeyOrientationPickerViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == PickerViewModel.PropertySelectedIndex && KeyOrientationPickerViewModel.SelectedIndex >= 0)
        {
            TestConfigurations.SelectedKeyOrientation = KeyOrientationPickerViewModel.GetSelectedViewModel().Orientation;
        }
    }

    private void OnFiberArrangementPickerViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == PickerViewModel.PropertySelectedIndex && FiberArrangementPickerViewModel.SelectedIndex >= 0)
        {
            TestConfigurations.SelectedFiberArrangement = FiberArrangementPickerViewModel.GetSelectedViewModel().Arrangement;
        }
    }
}
