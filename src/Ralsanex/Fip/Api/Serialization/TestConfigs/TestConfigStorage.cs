/*
 * Supplies the factory test configurations and the default selection of configuration keys, and
 * reads or writes the cached TestConfigRootInfo file at a path from IFilesInfo. The factory list
 * is built by turning each factory SetupConfiguration of the default client configuration into an
 * AnalysisSetup and passing it to the injected delegate. Each of the four default-config
 * properties searches that list by a fixed key, so reading any of them also builds the list. Load
 * and Save do not touch these computed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Serialization;
using Ralsanex.Fip.Models.TestConfiguration;

namespace Ralsanex.Fip.Api.Serialization.TestConfigs
{
  internal class TestConfigStorage : ConfigurationStorage<TestConfigRootInfo>
  {
    #region Constructors

    public TestConfigStorage(IFilesInfo directoriesMapping, Func<AnalysisSetup, ITestConfig> testConfigFactory)
    {
      _storagePath = directoriesMapping.TestConfigurationsCacheFilePath;
      _testConfigFactory = testConfigFactory;
      // Nothing is computed here. Each wrapper is handed the method that produces its value, and
      // the properties below read it through Value.
      _testConfigList = new Ralsanex.Mvvm.Lazy<List<ITestConfig>>(GetDefaultTestConfigs);
      _SelectedTestConfigKeys = new Ralsanex.Mvvm.Lazy<Dictionary<string, string>>(GetDefaultSelectedTestConfigKeys);
      _singleFiberDefaultTestConfig = new Ralsanex.Mvvm.Lazy<ITestConfig>(GetSingleFiberDefaultTestConfig);
      _transceiverDefaultTestConfig = new Ralsanex.Mvvm.Lazy<ITestConfig>(GetTransceiverDefaultTestConfig);
      _multiFiberDefaultTestConfig = new Ralsanex.Mvvm.Lazy<ITestConfig>(GetMultiFiberDefaultTestConfig);
      _mftransceiverDefaultTestConfig = new Ralsanex.Mvvm.Lazy<ITestConfig>(GetMfTransceiverDefaultTestConfig);
    }

    #endregion

    #region Public properties

    public List<ITestConfig> FactoryTestConfigList { get { return _testConfigList.Value; } }

    public ITestConfig SingleFiberDefaultTestConfig { get { return _singleFiberDefaultTestConfig.Value; } }

    public ITestConfig TransceiverDefaultTestConfig { get { return _transceiverDefaultTestConfig.Value; } }

    public ITestConfig MultiFiberDefaultTestConfig { get { return _multiFiberDefaultTestConfig.Value; } }

    public ITestConfig MfTransceiverDefaultTestConfig { get { return _mftransceiverDefaultTestConfig.Value; } }

    public Dictionary<string, string> SelectedTestConfigKeys { get { return _SelectedTestConfigKeys.Value; } }

    #endregion

    /// <summary>
    /// Yields one config per factory configuration, in the order FactoryConfigurations returns
    /// them. Whatever the delegate returns, null included, is added as is.
    /// </summary>
    private List<ITestConfig> GetDefaultTestConfigs()
    {
      var testConfigs = new List<ITestConfig>();

      foreach(SetupConfiguration configuration in ClientConfigurationFactory.GetDefault().FactoryConfigurations)
      {
        var setup = AnalysisSetupFactory.Create(configuration.Key);
        var testConfig = _testConfigFactory(setup);
        testConfigs.Add(testConfig);
      }

      return testConfigs;
    }

    private ITestConfig GetSingleFiberDefaultTestConfig()
    {
      // Gives null when no factory config has this key. String == is ordinal and case-sensitive,
      // so the key's casing must match the factory key exactly. This is the same key as the SfSm
      // entry of the default selection.
      return FactoryTestConfigList.FirstOrDefault(x => x.Key == "1770a891-5e04-47b0-9328-4ad0d7b7dc2e");
    }

    private ITestConfig GetTransceiverDefaultTestConfig()
    {
      // Same key as the TrSm entry of the default selection, and null if the factory list lacks
      // it.
      return FactoryTestConfigList.FirstOrDefault(x => x.Key == "2E9E3A57-6CCC-411E-9549-B017D2E249DA");
    }

    private ITestConfig GetMultiFiberDefaultTestConfig()
    {
      // Same key as the MfSm entry of the default selection, and null if the factory list lacks
      // it.
      return FactoryTestConfigList.FirstOrDefault(x => x.Key == "B09AA07A-75CE-4AC4-A359-99E68937A193");
    }

    private ITestConfig GetMfTransceiverDefaultTestConfig()
    {
      // Same key as the MfTrSm entry of the default selection, and null if the factory list lacks
      // it.
      return FactoryTestConfigList.FirstOrDefault(x => x.Key == "0ABFEE5E-4BAD-4B79-B2EC-D20709878548");
    }

    /// <summary>
    /// Maps sixteen combinations (single fiber, transceiver, multi fiber and multi-fiber
    /// transceiver, each in single-mode and multimode, with and without APC) to the key selected by
    /// default. The four multimode APC entries hold null, so no key is selected for them. TrSmAPC
    /// and TrMm share one key. Each call builds a new dictionary, while SelectedTestConfigKeys
    /// returns the one made through its wrapper.
    /// </summary>
    public Dictionary<string, string> GetDefaultSelectedTestConfigKeys()
    {
      return new Dictionary<string, string>
                {
                    { "SfSm", "1770a891-5e04-47b0-9328-4ad0d7b7dc2e" }, // DEFAULT_SINGLE_FIBER_SINGLE_MODE
                    { "SfSmAPC", "587acc0b-8a14-4071-9e1c-4119f77f5937" }, // DEFAULT_SINGLE_FIBER_SINGLE_MODE_APC
                    { "SfMm", "0c819e13-092e-4ec0-b021-3af82d762558" }, // DEFAULT_SINGLE_FIBER_MULTIMODE
                    { "SfMmAPC", null },

                    { "TrSm", "2E9E3A57-6CCC-411E-9549-B017D2E249DA" }, // DEFAULT_TRANSCEIVER_SINGLE_MODE
                    { "TrSmAPC", "A894A0EC-0C9E-4ADB-A8CA-022CA37FA6DF" }, // DEFAULT_TRANSCEIVER_SINGLE_MODE_APC
                    { "TrMm", "A894A0EC-0C9E-4ADB-A8CA-022CA37FA6DF" }, // DEFAULT_TRANSCEIVER_MULTIMODE
                    { "TrMmAPC", null },

                    { "MfSm", "B09AA07A-75CE-4AC4-A359-99E68937A193" }, // DEFAULT_MULTI_FIBER_SINGLE_MODE
                    { "MfSmAPC", "39B9DA44-0F67-43D1-9E81-1F2D007D6E5C" }, // DEFAULT_MULTI_FIBER_SINGLE_MODE_APC
                    { "MfMm", "4EF6EB82-550B-4B4B-9B27-FED22010FDF1" }, // DEFAULT_MULTI_FIBER_MULTIMODE
                    { "MfMmAPC", null },

                    { "MfTrSm", "0ABFEE5E-4BAD-4B79-B2EC-D20709878548" }, // DEFAULT_MULTI_FIBER_TRANSCEIVER_SINGLE_MODE
                    { "MfTrSmAPC", "90EC2EC5-1D37-4F39-B602-C6E625D035FB" }, // DEFAULT_MULTI_FIBER_TRANSCEIVER_SINGLE_MODE_APC
                    { "MfTrMm", "66087D1A-AA82-4330-B7E8-173CA95F1B3B" }, // DEFAULT_MULTI_FIBER_TRANSCEIVER_MULTIMODE
                    { "MfTrMmAPC", null },
                };
    }

    /// <summary>
    /// Returns whatever ConfigurationStorage reads from the cache path. This is separate from the
    /// factory defaults above.
    /// </summary>
    public TestConfigRootInfo Load() { return LoadConfiguration(_storagePath); }

    public void Save(TestConfigRootInfo info)
    {
      this.SaveConfiguration(info, _storagePath);
    }

    #region Fields

    private readonly string _storagePath;

    /// <summary>
    /// Turns an AnalysisSetup into a test config. It is used only while building the factory list.
    /// </summary>
    private readonly Func<AnalysisSetup, ITestConfig> _testConfigFactory;

    private readonly Ralsanex.Mvvm.Lazy<List<ITestConfig>> _testConfigList;

    private readonly Ralsanex.Mvvm.Lazy<ITestConfig> _singleFiberDefaultTestConfig;

    private readonly Ralsanex.Mvvm.Lazy<ITestConfig> _transceiverDefaultTestConfig;

    private readonly Ralsanex.Mvvm.Lazy<ITestConfig> _multiFiberDefaultTestConfig;

    private readonly Ralsanex.Mvvm.Lazy<ITestConfig> _mftransceiverDefaultTestConfig;

    private readonly Ralsanex.Mvvm.Lazy<Dictionary<string, string>> _SelectedTestConfigKeys;

    #endregion
  }
}
