/*
 * Adapts an analysis setup to the ITestConfig interface and supplies conversions between connector
 * strings, enums and connector descriptions. TestConfigWrapper copies most values from an
 * AnalysisSetup at construction. Connector, sub-connector and tip write through to the underlying
 * setup, and the sub-connector and tip also write to the repository. The analysis flags are read
 * from the repository on each access. The extension class maps connector strings to enum values,
 * clears stored analysis results from a setup, converts index lists between int and uint, and
 * fills MFConnectorInfo from a fiber arrangement.
 */
using Android.Content;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Mvvm;
using System;
using System.Collections.Generic;
using Path = System.IO.Path;

namespace Ralsanex.Fip.Api.TestConfigurations
{
  class TestConfigWrapper : ITestConfig
  {
    #region Fields

    /// <summary>
    /// The setters of Connector, ConnectorSub and Tip write into this setup, so changes made
    /// through the wrapper show up in the setup it wraps.
    /// </summary>
    private readonly AnalysisSetupBase _analysisSetupBase;

    #endregion

    #region Properties

    /// <inheritdoc cref="ITestConfig.TestConfigRepository"/>
    public ITestConfigRepository TestConfigRepository { get; private set; }

    /// <summary>
    /// Null when the setup is another AnalysisSetupBase subtype; the constructor then leaves Key,
    /// Name, Polish and the other copied values at their defaults.
    /// </summary>
    internal AnalysisSetup AnalysisSetup => _analysisSetupBase as AnalysisSetup;

    #endregion

    #region Ctor
    /// <summary>
    /// Represents a <see cref="ITestConfig"/>, based on a <see cref="AnalysisSetup"/>
    /// </summary>
    public TestConfigWrapper(AnalysisSetupBase analysisSetupBase, ITestConfigRepository testConfigRepository)
    {
      _analysisSetupBase = analysisSetupBase;
      TestConfigRepository = testConfigRepository;

      if (AnalysisSetup != null)
      {
        ValidateAnalysisSetup(AnalysisSetup);

        Key = AnalysisSetup.Key;
        Name = AnalysisSetup.Name;
        //WARNING Analysis Setup has a duplicate PolishingType. Ideally wrapper should use Key
        if(AnalysisSetup.PolishingType == PolishingType.Pc && analysisSetupBase.FiberType == FiberType.PM)
          AnalysisSetup.PolishingType = PolishingType.Zero;
        // The correction above changes the setup object itself, so a PM setup stored as Pc reads
        // back as Zero from both the setup and Polish.
        Polish = AnalysisSetup.PolishingType; 
        Sensitivity = AnalysisSetup.AnalysisSensitivityMode;
        UserImported = AnalysisSetup.IsCustom;
        ARCoated = AnalysisSetup.ARCoated;
        FipThresholdStandard = AnalysisSetup.FipThresholdStandard;

        AnalysisSetup.ApplyDefaultColors();
      }

      // Cladding and Mode are copied for every setup subtype, unlike the values above.
      Cladding = _analysisSetupBase.CladdingSize;
      Mode = _analysisSetupBase.FiberType;
      // Starts true; PolarityAnalysis and ContinuityAnalysis are true only while this flag and the
      // matching repository flag are both set.
      PolarityAndContinuityCompatible = true;
    }

    public static void ValidateAnalysisSetup(AnalysisSetup analysisSetup)
    {
    }
    #endregion

    #region Properties

    /// <inheritdoc cref="ITestConfig.Key"/>
    public string Key { get; private set; }
    /// <inheritdoc cref="ITestConfig.Name"/>
    public string Name { get; private set; }
    /// <inheritdoc cref="ITestConfig.Cladding"/>
    public int Cladding { get; private set; }
    /// <inheritdoc cref="ITestConfig.Mode"/>
    public FiberType Mode { get; private set; }
    /// <inheritdoc cref="ITestConfig.Polish"/>
    public PolishingType Polish { get; private set; }
    /// <inheritdoc cref="ITestConfig.ARCoated"/>
    public bool ARCoated { get; private set; }
    /// <inheritdoc cref="ITestConfig.FipThresholdStandard"/>
    public FipThresholdStandard FipThresholdStandard { get; private set; }
    /// <inheritdoc cref="ITestConfig.Sensitivity"/>
    public AnalysisSensitivityMode Sensitivity { get; private set; }
    /// <inheritdoc cref="ITestConfig.Connector"/>
    public ConnectorType Connector { get => _analysisSetupBase.ConnectorType; set => _analysisSetupBase.ConnectorType = value; }
    /// <inheritdoc cref="ITestConfig.ConnectorSub"/>
    public ConnectorSubType ConnectorSub { get => TestConfigRepository.ConnectorSubType; set { TestConfigRepository.ConnectorSubType = value; _analysisSetupBase.ConnectorSubType = value; } }
    /// <inheritdoc cref="ITestConfig.Tip"/>
    public Tip Tip { get => TestConfigRepository.Tip; set { TestConfigRepository.Tip = value; _analysisSetupBase.Tip = value; } }
    /// <inheritdoc cref="ITestConfig.UserImported"/>
    public bool UserImported { get; set; }
    /// <inheritdoc cref="ITestConfig.Hidden"/>
    public bool Hidden { get; set; }
    /// <inheritdoc cref="ITestConfig.IsLegacyMicrometric"/>
    public bool IsLegacyMicrometric { get; private set; }
    /// <inheritdoc cref="ITestConfig.FiberArrangement"/>
    public FiberArrangement FiberArrangement => TestConfigRepository.FiberArrangement;
    /// <inheritdoc cref="ITestConfig.IsKeyUp"/>
    public bool IsKeyUp => TestConfigRepository.KeyOrientation;
    /// <inheritdoc cref="ITestConfig.PolarityExpected"/>
    public Polarity PolarityExpected => TestConfigRepository.PolarityExpected;
    /// <inheritdoc cref="ITestConfig.PolarityAnalysis"/>
    public bool PolarityAnalysis => PolarityAndContinuityCompatible && TestConfigRepository.PolarityAnalysis;
    /// <inheritdoc cref="ITestConfig.ContinuityAnalysis"/>
    public bool ContinuityAnalysis => PolarityAndContinuityCompatible && TestConfigRepository.ContinuityAnalysis;
    /// <inheritdoc cref="ITestConfig.InspectionAnalysis"/>
    public bool InspectionAnalysis => TestConfigRepository.InspectionAnalysis;
    /// <inheritdoc cref="ITestConfig.PolarityAndContinuityCompatible"/>
    public bool PolarityAndContinuityCompatible { get; set; }

    #endregion Properties

    #region Methods

    /// <inheritdoc cref="ITestConfig.GetBytes"/>
    public byte[] GetBytes()
        => AnalysisSetup.GetBytes();

    /// <inheritdoc cref="ITestConfig.Clone()"/>
    public ITestConfig Clone() => new TestConfigWrapper((AnalysisSetupBase)_analysisSetupBase.Clone(), TestConfigRepository) { UserImported = UserImported, Hidden = Hidden, IsLegacyMicrometric = IsLegacyMicrometric };

    /// <inheritdoc cref="ITestConfig.CloneWithRepository"/>
    public ITestConfig CloneWithRepository() => new TestConfigWrapper((AnalysisSetupBase)_analysisSetupBase.Clone(), new ClonedTestConfigRepository((AnalysisSetupBase)_analysisSetupBase.Clone(), this, TestConfigRepository.InspectionAnalysis)) { UserImported = UserImported, Hidden = Hidden, IsLegacyMicrometric = IsLegacyMicrometric };

    /// <inheritdoc cref="ITestConfig.IsSameAnalysisSetup"/>
    public bool IsSameAnalysisSetup(ITestConfig newTestConfig)
    {
      // GetAnalysisSetup returns null for configs that are not wrappers around an AnalysisSetup.
      var currentAnalysisSetup = this.GetAnalysisSetup();
      var newAnalysisSetup = newTestConfig.GetAnalysisSetup();

      // Compares only sub-connector, connector, cladding, tip and fiber type; name, polish and
      // sensitivity play no part.
      if (currentAnalysisSetup.ConnectorSubType == newAnalysisSetup.ConnectorSubType &&
        currentAnalysisSetup.ConnectorType == newAnalysisSetup.ConnectorType &&
        currentAnalysisSetup.CladdingSize == newAnalysisSetup.CladdingSize &&
        currentAnalysisSetup.Tip == newAnalysisSetup.Tip &&
        currentAnalysisSetup.FiberType == newAnalysisSetup.FiberType)
      {
        return true;
      }
      return false;
    }
    #endregion
  }

  public static class TestConfigExtensions
  {
    /// <summary>
    /// Gets the <see cref="AnalysisSetup"/> section from the current <see cref="ITestConfig"/>
    /// </summary>
    public static AnalysisSetup GetAnalysisSetup(this ITestConfig testConfig)
     => (testConfig as TestConfigWrapper)?.AnalysisSetup;

    /// <summary>
    /// Compares against each type's AsString text. MPO and MPO07 both become MTP when
    /// useOneMfConnector is set, and any unmatched string throws NotSupportedException.
    /// </summary>
    public static ConnectorType AsFipConnector(this string connector, bool useOneMfConnector)
    {
      if (connector == ConnectorType.SC.AsString())
        return ConnectorType.SC;
      else if (connector == ConnectorType.UPC.AsString())
        return ConnectorType.UPC;
      else if(connector == ConnectorType.MTP.AsString())
        return ConnectorType.MTP;
      else if(connector == ConnectorType.MPO.AsString())
        return (useOneMfConnector) ? ConnectorType.MTP : ConnectorType.MPO;
      else if(connector == ConnectorType.MPO07.AsString())
        return (useOneMfConnector) ? ConnectorType.MTP : ConnectorType.MPO07;
      throw new NotSupportedException();
    }

    public static ConnectorSubType AsFipConnectorSub(this string subConnector)
    {
      // Matches the abbreviated text for X, Y2 and Y1 only; anything else throws
      // NotSupportedException.
      if (subConnector == ConnectorSubType.X.AsAbbreviatedString())
        return ConnectorSubType.X;
      else if (subConnector == ConnectorSubType.Y2.AsAbbreviatedString())
        return ConnectorSubType.Y2;
      else if (subConnector == ConnectorSubType.Y1.AsAbbreviatedString())
        return ConnectorSubType.Y1;
      throw new NotSupportedException();
    }

    public static List<uint> Convert(this List<int> sourceItems)
    {
      List<uint> convertedList = new List<uint>();
      foreach (int item in sourceItems)
      {
        // Each item is cast separately; an item whose cast throws is logged with the whole list
        // and skipped, so the result can be shorter than the input.
        try
        {
          convertedList.Add((uint)item);
        }
        catch (Exception e)
        {
          Log.LogException(sourceItems, e);
        }
      }
      return convertedList;
    }

    public static List<int> Convert(this List<uint> sourceItems)
    {
      List<int> convertedList = new List<int>();
      foreach (uint item in sourceItems)
      {
        // Uses the same per-item handling as the opposite conversion: failures are logged and
        // dropped, not rethrown.
        try
        {
          convertedList.Add((int)item);
        }
        catch (Exception e)
        {
          Log.LogException(sourceItems, e);
        }
      }
      return convertedList;
    }

    public static void CleanSetupResult(this AnalysisSetup analysisSetup)
    {
      // MPO is stored back as MTP before the results are cleared.
      if (analysisSetup.ConnectorType == ConnectorType.MPO)
        analysisSetup.ConnectorType = ConnectorType.MTP;
      // Clears the setup, zone and criterion results but keeps the zones and criteria themselves.
      analysisSetup.Result = null;
      foreach (var zone in analysisSetup.Zones)
      {
        zone.Result = null;
        foreach (var defectCriteria in zone.DefectsCriteria)
        {
          defectCriteria.Results.Imperfections.Clear();
        }
        foreach (var scratchCriteria in zone.ScratchesCriteria)
        {
          scratchCriteria.Results.Imperfections.Clear();
        }
      }
    }

    public static MFConnectorInfo CreateConnectorInfo(this FiberArrangement fiberArrangement)
    {
      MFConnectorInfo connectorInfo = new MFConnectorInfo();
      AssignToConnectorInfo(fiberArrangement, connectorInfo);
      return connectorInfo;
    }

    public static void AssignToConnectorInfo(this FiberArrangement fiberArrangement, MFConnectorInfo connectorInfo)
    {
      // The connector definition derives fibers per line, line count and excluded indexes from the
      // arrangement.
      var connector = new Ralsanex.Fip.Models.Fip.Connector.MpoConnectorDefinition(fiberArrangement);
      connectorInfo.NbFibersPerLine = (uint)connector.FibersPerLine;
      connectorInfo.NbLines = (uint)connector.LinesCount;
      // Arr_2_2_4_2 gets a fixed formula string and type 8; every other arrangement uses its enum
      // value as the type and its enum name as the formula.
      if (connector.FiberArrangement == FiberArrangement.Arr_2_2_4_2)
      {
        connectorInfo.ArrangementFormula = "2[-2+8-2]";
        connectorInfo.Type = 8;
      }
      else
      {
        connectorInfo.Type = (int)connector.FiberArrangement;
        connectorInfo.ArrangementFormula = connector.FiberArrangement.ToString();
      }
      // Excluded indexes go through the Convert helpers above, which drop any value whose cast
      // throws.
      connectorInfo.ExcludedIndexes = connector.ExcludedIndexes.Convert();
    }

  }
}
