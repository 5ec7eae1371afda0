/*
 * Keeps the in-memory list of test configurations and the current selections, built at
 * construction from two sources: a file of user-imported configurations, and a stored root record
 * whose keys and hidden flags are laid over the factory list. When no root record is returned,
 * factory defaults and fixed option values are used instead. Save only arms a one-second timer,
 * and each further call restarts it. When the timer fires, the combined list is split by
 * UserImported and both halves are written back, so a burst of Save calls ends in one write.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.Serialization.TestConfigs
{
	internal class TestConfigRepository : ITestConfigRepository
	{
		/// <summary>
		/// Path of the file holding user-imported configurations; both LoadUserImportedTestConfigs
		/// and SaveUserImportedTestConfigs use it.
		/// </summary>
		private readonly string _userImportedTestConfigsFilePath;
		private readonly TestConfigStorage _storage;

		/// <summary>
		/// User-imported configurations. These are reloaded from file at start and rebuilt from
		/// TestConfigs each time the timer fires.
		/// </summary>
		private System.Collections.Generic.List<ITestConfig> _userImportedTestConfigs;
		/// <summary>
		/// Factory-based configurations. Their order follows _storage.FactoryTestConfigList when
		/// built from stored data.
		/// </summary>
		private System.Collections.Generic.List<ITestConfig> _defaultTestConfigs;

		/// <summary>
		/// Created disabled. Only Save arms it, and its callback does the actual writing.
		/// </summary>
		private System.Threading.Timer debounceTimer;

		/// <summary>
		/// Combined list: user-imported entries first, then defaults. The timer callback splits
		/// this list again by UserImported before saving.
		/// </summary>
		public System.Collections.Generic.List<ITestConfig> TestConfigs { get; set; }

		public ITestConfig SelectedTestConfig { get; set; }

		public ITestConfig SingleFiberSelectedTestConfig { get; set; }

		public ITestConfig TransceiverSelectedTestConfig { get; set; }

		public ITestConfig MultiFiberSelectedTestConfig { get; set; }

		public ITestConfig MfTransceiverSelectedTestConfig { get; set; }

		public ConnectorSubType ConnectorSubType { get; set; }

		public System.Collections.Generic.Dictionary<string, string> SelectedTestConfigKeys {get;set;}

		public Tip Tip { get; set; }

		public bool KeyOrientation { get; set; }

        public FiberArrangement FiberArrangement { get; set; }

	    public Polarity PolarityExpected { get; set; }

		public bool PolarityAnalysis { get; set; }

		public bool ContinuityAnalysis { get; set; }

	    public bool InspectionAnalysis { get; set; }


		public TestConfigRepository(IFilesInfo filesInfo)
		{
			_userImportedTestConfigsFilePath = filesInfo.ImportedTestConfigsFilePath;
			// The storage gets a factory that wraps each analysis setup in a TestConfigWrapper
			// bound to this repository.
			_storage = new TestConfigStorage(
				filesInfo,
				analysisSetup => new TestConfigWrapper(analysisSetup, this));
			// Both due time and period are Infinite, so the callback never runs until Save calls
			// Change.
			debounceTimer = new System.Threading.Timer(DebounceTimerProc, null, Timeout.Infinite, Timeout.Infinite);
			Load();
		}

		private void Load()
		{
			// Must run before the stored record is read, because CreateModelFromInfo searches
			// _userImportedTestConfigs for keys not in the factory list, and LINQ throws on a null
			// source.
			LoadUserImportedTestConfigs();
			TestConfigRootInfo testConfigRootInfo = _storage.Load();
			if (testConfigRootInfo != null)
			{
				// Each selection falls back to its own storage default when its stored entry is
				// null or matches no known key.
				_defaultTestConfigs = TryCreateModelListFromInfoList(testConfigRootInfo.TestConfigs, _storage.FactoryTestConfigList);
				SingleFiberSelectedTestConfig = TryCreateModelFromInfo(testConfigRootInfo.SingleFiberSelectedTestConfig, _storage.SingleFiberDefaultTestConfig);
				TransceiverSelectedTestConfig = TryCreateModelFromInfo(testConfigRootInfo.TransceiverSelectedTestConfig, _storage.TransceiverDefaultTestConfig);
				MultiFiberSelectedTestConfig = TryCreateModelFromInfo(testConfigRootInfo.MultiFiberSelectedTestConfig, _storage.MultiFiberDefaultTestConfig);
				MfTransceiverSelectedTestConfig = TryCreateModelFromInfo(testConfigRootInfo.MfTransceiverSelectedTestConfig, _storage.MfTransceiverDefaultTestConfig);
				// An unresolved overall selection falls back to the single-fiber default.
				SelectedTestConfig = TryCreateModelFromInfo(testConfigRootInfo.SelectedTestConfig, _storage.SingleFiberDefaultTestConfig);
				SelectedTestConfigKeys = CreateKeyListFromInfoList(testConfigRootInfo.SelectedTestConfigKeys, _storage.SelectedTestConfigKeys);
				Tip = testConfigRootInfo.Tip;
				ConnectorSubType = testConfigRootInfo.ConnectorSubType;
				KeyOrientation = testConfigRootInfo.KeyOrientation;
                FiberArrangement = testConfigRootInfo.FiberArrangement;
				PolarityExpected = testConfigRootInfo.PolarityExpected;
				PolarityAnalysis = testConfigRootInfo.PolarityAnalysis;
				ContinuityAnalysis = testConfigRootInfo.ContinuityAnalysis;
				InspectionAnalysis = testConfigRootInfo.InspectionAnalysis;
			}
			else
			{
				_defaultTestConfigs = _storage.FactoryTestConfigList;
				SingleFiberSelectedTestConfig = _storage.SingleFiberDefaultTestConfig;
				TransceiverSelectedTestConfig = _storage.TransceiverDefaultTestConfig;
				MultiFiberSelectedTestConfig = _storage.MultiFiberDefaultTestConfig;
				MfTransceiverSelectedTestConfig = _storage.MfTransceiverDefaultTestConfig;
				SelectedTestConfig = _storage.SingleFiberDefaultTestConfig;
				SelectedTestConfigKeys = _storage.SelectedTestConfigKeys;
				// These fallback values are the same defaults that TestConfigRootInfo uses for
				// missing entries when it deserializes.
				Tip = Tip.Male;
				ConnectorSubType = ConnectorSubType.Fixed;
				KeyOrientation = true;
                FiberArrangement = FiberArrangement.Arrangement12FiberMPO;
				PolarityExpected = Polarity.TypeA;
				PolarityAnalysis = false;
				ContinuityAnalysis = false;
                InspectionAnalysis = true;
			}

			// Copies the repository-level Tip and connector sub type onto the selected
			// configuration, so the two agree after loading.
			SelectedTestConfig.Tip = Tip;
			SelectedTestConfig.ConnectorSub = ConnectorSubType;

			TestConfigs = _userImportedTestConfigs
				.Concat(_defaultTestConfigs)
				.ToList();

			// Unhides the selected configuration and every configuration named as a value in
			// SelectedTestConfigKeys.
			SetSelectedTestConfigVisibility(TestConfigs, SelectedTestConfig.Key, SelectedTestConfigKeys.Select(x => x.Value).ToList());
		}

		/// <summary>
		/// Iterates the TestConfigs property and only ever clears Hidden, so other entries keep
		/// their loaded flag. For example, if "SfSm" maps to key "A" and "A" was stored hidden, "A"
		/// becomes visible.
		/// </summary>
		private void SetSelectedTestConfigVisibility(List<ITestConfig> testConfigs, string selectedKey, List<string> selectedTestConfigKeys)
		{
			foreach (var config in TestConfigs)
			{
				if (config.Key == selectedKey
				    || selectedTestConfigKeys.Contains(config.Key))
				{
					config.Hidden = false;
				}
			}
		}

		private void LoadUserImportedTestConfigs()
		{
			// Gets an empty list when the file cannot be loaded.
			var testConfigs = LoadTestConfigs(_userImportedTestConfigsFilePath);
			_userImportedTestConfigs = testConfigs;
		}

		private System.Collections.Generic.List<ITestConfig> TryCreateModelListFromInfoList(System.Collections.Generic.List<TestConfigInfo> infoList, System.Collections.Generic.List<ITestConfig> defaultModelList)
		{
			// A null result means the record had no list, so the whole default list is used.
			return CreateModelListFromInfoList(infoList) ?? defaultModelList;
		}

		/// <summary>
		/// The result always has the factory list's length and order. For factory [A, B, C] and
		/// stored [B hidden, X], the result is [A, B rebuilt with hidden set, C], and X is dropped.
		/// </summary>
		private System.Collections.Generic.List<ITestConfig> CreateModelListFromInfoList(List<TestConfigInfo> infoList)
		{
			if (infoList == null)
			{
				return null;
			}

			var models = new System.Collections.Generic.List<ITestConfig>();
			
			foreach (var testConfig in _storage.FactoryTestConfigList)
			{
				var infoMatch = infoList.FirstOrDefault(x => x.Key == testConfig.Key);
				if (infoMatch != null)
				{
					ITestConfig roh = CreateModelFromInfo(infoMatch);
					models.Add(roh);
				}
				else
				{
					models.Add(testConfig);
				}
			}

			return models;
		}

		/// <summary>
		/// Normalizes the key map to exactly twelve fixed slots. Each slot takes the stored value,
		/// then the default value; if neither has it, the slot holds null. Stored keys outside
		/// these slots are dropped. SaveDefaultTestConfigs also uses it before writing.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> CreateKeyListFromInfoList(
			System.Collections.Generic.Dictionary<string, string> infoList, 
			System.Collections.Generic.Dictionary<string, string> defaultSelectedKeys)
		{
			if(infoList == null)
			{
				return defaultSelectedKeys;
			}

			var keyTypes = new List<string>();
			keyTypes.Add("SfSm");
			keyTypes.Add("SfSmAPC");
			keyTypes.Add("SfMm");
			keyTypes.Add("SfMmAPC");
			keyTypes.Add("TrSm");
			keyTypes.Add("TrSmAPC");
			keyTypes.Add("TrMm");
			keyTypes.Add("TrMmAPC");
			keyTypes.Add("MfSm");
			keyTypes.Add("MfSmAPC");
			keyTypes.Add("MfMm");
			keyTypes.Add("MfMmAPC");

			var models = new System.Collections.Generic.Dictionary<string, string>();

			foreach (var key in keyTypes)
			{
				string value;
                if(!infoList.TryGetValue(key, out value))
                {
					defaultSelectedKeys.TryGetValue(key, out value);
                }
				models.Add(key, value);
			}

			return models;
		}

		private ITestConfig TryCreateModelFromInfo(TestConfigInfo info, ITestConfig defaultModel)
		{
			return CreateModelFromInfo(info) ?? defaultModel;
		}

		private ITestConfig CreateModelFromInfo(TestConfigInfo info)
		{
			if (info == null)
			{
				return null;
			}

			// Factory keys win: the factory entry is cloned and given the stored Hidden flag.
			var factoryTestConfig = _storage.FactoryTestConfigList.FirstOrDefault(x => x.Key == info.Key);
			if (factoryTestConfig != null)
			{
				var model = factoryTestConfig.Clone();
				model.Hidden = info.Hidden;
				return model;
			}

			// Otherwise the user-imported instance itself is returned, without the stored Hidden
			// flag. Null when no key matches lets the Try variant fall back.
			return _userImportedTestConfigs.FirstOrDefault(x => x.Key == info.Key);
		}

		/// <summary>
		/// Runs on a thread-pool thread about one second after the last Save. User-imported entries
		/// are written first, then the root record.
		/// </summary>
		private void DebounceTimerProc(object state)
		{
			_userImportedTestConfigs = TestConfigs.Where(x => x.UserImported).ToList();
			SaveUserImportedTestConfigs();
			_defaultTestConfigs = TestConfigs.Where(x => !x.UserImported).ToList();
			SaveDefaultTestConfigs();
		}

		private void SaveUserImportedTestConfigs()
		{
			// The Cast throws InvalidCastException if any user-imported entry is not a
			// TestConfigWrapper.
			var exportFile = new TestConfigExportFile(_userImportedTestConfigs.Cast<TestConfigWrapper>().Select(x => x.AnalysisSetup).ToList());
			exportFile.Save(_userImportedTestConfigsFilePath);
		}

		private void SaveDefaultTestConfigs()
		{
			// Configurations are stored only as key and Hidden entries. Loading turns them back
			// into objects by key lookup.
			var testConfigs = new TestConfigRootInfo
			{
				TestConfigs = CreateInfoListFromModelList(_defaultTestConfigs),
				SelectedTestConfig = CreateInfoFromModel(SelectedTestConfig),
				SingleFiberSelectedTestConfig = CreateInfoFromModel(SingleFiberSelectedTestConfig),
				TransceiverSelectedTestConfig = CreateInfoFromModel(TransceiverSelectedTestConfig),
				MultiFiberSelectedTestConfig = CreateInfoFromModel(MultiFiberSelectedTestConfig),
				MfTransceiverSelectedTestConfig = CreateInfoFromModel(MfTransceiverSelectedTestConfig),
				SelectedTestConfigKeys = CreateKeyListFromInfoList(SelectedTestConfigKeys, _storage.SelectedTestConfigKeys),
				ConnectorSubType = ConnectorSubType,
				Tip = Tip,
				KeyOrientation = KeyOrientation,
				FiberArrangement = FiberArrangement,
				PolarityAnalysis = PolarityAnalysis,
				ContinuityAnalysis = ContinuityAnalysis,
				PolarityExpected = PolarityExpected,
                InspectionAnalysis = InspectionAnalysis
			};
			_storage.Save(testConfigs);
		}

		private List<TestConfigInfo> CreateInfoListFromModelList(System.Collections.Generic.List<ITestConfig> modelList)
		{
			var infoList = new List<TestConfigInfo>();
			foreach (var testConfig in modelList)
			{
				infoList.Add(CreateInfoFromModel(testConfig));
			}
			return infoList;
		}

		/// <summary>
		/// Only Key and Hidden are kept; the rest is recovered from the factory list or the
		/// imported file when loading.
		/// </summary>
		private TestConfigInfo CreateInfoFromModel(ITestConfig model)
		{
			return new TestConfigInfo()
			{
				Key = model.Key,
				Hidden = model.Hidden
			};
		}

		/// <summary>
		/// Each analysis setup is wrapped with this repository as owner. A failed load gives an
		/// empty list rather than null.
		/// </summary>
		public List<ITestConfig> LoadTestConfigs(string filePath)
		{
			var exportFile = new TestConfigExportFile();
			if (exportFile.LoadTestConfig(filePath))
			{
				return exportFile.AnalysisSetupList
					.Select(analysisSetup => new TestConfigWrapper(analysisSetup, this))
					.Cast<ITestConfig>()
					.ToList();
			}

			return new List<ITestConfig>();
		}

		/// <summary>
		/// Each call sets the due time to 1000 ms from now with no period, so rapid calls keep
		/// pushing back one single write.
		/// </summary>
		public void Save()
		{
			if(debounceTimer != null)
				debounceTimer.Change(1000, Timeout.Infinite);
		}
	}
}
