/*
 * Imports test configurations from a file. The file is first read as a test configuration export;
 * failing that, it is opened as a measure and its selected configuration's analysis setup is
 * taken. Each setup found becomes a new test configuration flagged as user imported.
 */
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ralsanex.Fip.Api.TestConfigurations
{
  internal class TestConfigImporter
  {
    /// <summary>
    /// Repository used to open measures to get the test configuration.
    /// </summary>
    private readonly FileMeasureRepository _fileMeasureRepository;

    public TestConfigImporter(FileMeasureRepository fileMeasureRepository)
    {
      _fileMeasureRepository = fileMeasureRepository;
    }

    /// <inheritdoc cref="Ralsanex.Fip.Models.Tests.ITestConfigurations.Import(string)"/>
    public ITestConfig[] Import(string filePath)
    {
      var analysisSetupList = Load(filePath);
      // A missing file yields null here rather than an error.
      if(analysisSetupList == null || analysisSetupList.Count == 0)
        return null;

      var testConfigList = new List<ITestConfig>();
      foreach (var analysisSetup in analysisSetupList)
      {
        // Each setup gets its own config, built by the analyzer of the current CmaxApi.
        var newTestConfig = CmaxApi.Current.Analyzer.CreaTestConfigFromAnalysisSetup(analysisSetup);
        newTestConfig.UserImported = true;
        testConfigList.Add(newTestConfig);
      }
      return testConfigList.ToArray();
    }

    private List<AnalysisSetup> Load(string filePath)
    {
      List<AnalysisSetup> analysisSetupList = default;
      if (!File.Exists(filePath))
        return default;
      //Load test config
      TestConfigExportFile testConfigExportFile = new TestConfigExportFile();
      // A file that loads as an export supplies all of its setups; otherwise it is tried as a
      // measure file.
      if (testConfigExportFile.LoadTestConfig(filePath))
      {
        //Create a testconfiguration for each analysissetup
        analysisSetupList = testConfigExportFile.AnalysisSetupList.ToList();
      }
      else
      {
        var analysisSetup = LoadMeasureAnalysisSetup(filePath);
        // Neither format produced a setup.
        if (analysisSetup == null)
          throw new UserMessageTypeException(UserMessageType.configImportFailed);
        else
          analysisSetupList = new List<AnalysisSetup>() { analysisSetup };
      }

      // Only the export path can produce an empty list, because the measure path always adds
      // exactly one setup.
      if (analysisSetupList.Count == 0)
        throw new UserMessageTypeException(UserMessageType.configImportXmlWithoutParameter);
      return analysisSetupList;
    }

    private AnalysisSetup LoadMeasureAnalysisSetup(string filePath)
    {
      var measure = _fileMeasureRepository.OpenFromAbsolutePath(filePath);
      if (measure == null)
        return null;
      // Null when the selected config does not wrap an AnalysisSetup, which Load then reports as
      // an import failure.
      var analysisSetup = measure.TestConfigurations.SelectedTestConfig.GetAnalysisSetup();
      return analysisSetup; 
    }
  }
}
