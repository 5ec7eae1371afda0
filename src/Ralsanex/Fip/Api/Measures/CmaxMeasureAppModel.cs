/*
 * Shared base for Cmax measures that manages the measure's file path and takes its result from the
 * fiber under analysis. File name changes funnel into ChangeFilePath, which appends the lowercase
 * extension, remembers the previous path and marks non-capture measures dirty.
 */
using Android.Views.Animations;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Models.Tests;
using System;
using System.Linq;

namespace Ralsanex.Fip.Api.Measures
{
  public abstract class CmaxMeasureAppModel : CmaxMeasureBase
  { 
    protected CmaxMeasureAppModel(IMeasureInfo measureInfo) : this(measureInfo, false) { }

    /// <summary>
    /// The connector's TestConfig must be a TestConfigWrapper for this cast, and the chained
    /// constructor hands the base the negation of alreadySaved.
    /// </summary>
    protected CmaxMeasureAppModel(IMeasureInfo measureInfo, bool alreadySaved) : this(measureInfo, new SingleTestConfigurations((TestConfigWrapper)measureInfo.Connector.TestConfig), alreadySaved)
    { }
     
    protected CmaxMeasureAppModel(IMeasureInfo measureInfo, TestConfigurationsBase testConfigurations, bool alreadySaved) : base(measureInfo, testConfigurations, !alreadySaved)
    {
      Extension = ".cmax2".ToLower();
    }

    public override string FileName => System.IO.Path.GetFileName(FilePath);

    public override string FilenameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(FileName);

    public override void ChangeFileName(string fileName)
    {
      string newFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FilePath), fileName);

      // Path.Combine with an empty name returns just the directory, which goes to
      // AddFileNameAsPath instead of getting an extension.
      if (!string.IsNullOrEmpty(fileName))
        newFilePath = AddExtension(newFilePath);
      else
        newFilePath = newFilePath.AddFileNameAsPath();

      ChangeFilePath(newFilePath);
    }

    public override void ChangeFilePath(string filePath)
    {
      // A path ending in a backslash is stored without an added extension.
      if (!string.IsNullOrEmpty(filePath) && !filePath.EndsWith("\\"))
        filePath = AddExtension(filePath);

      PreviousFilePath = FilePath;
      FilePath = filePath;

      // Captures are not marked dirty by a path change.
      if(!IsCapture)
        _isDirty = true;
    }

    private string AddExtension(string filePath)
    {
      // The check is case-insensitive: "scan.CMAX2" stays as is, while "scan" becomes
      // "scan.cmax2".
      if (!filePath.ToLower().EndsWith(Extension))
        filePath += Extension;
      return filePath;
    }

    public override MeasureResult GetMeasureResult()
    {
      // Returns null when there are no fibers, none is in analysis, or the first one in analysis
      // holds no CmaxV2Measure.
      var fiber = MeasureConnector.Fibers?.GetAllFibers().Where(x => x.InAnalysis).FirstOrDefault();
      if (fiber != null)
        if (fiber.CmaxV2Measure is CmaxV2Measure originalMeasure)
          return originalMeasure.GetMeasureResult();
      return null;
    }
  }
}
