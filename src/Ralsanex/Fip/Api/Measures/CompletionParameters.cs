using System;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Measures
{
  /// <summary>
  /// Parameters used to complete a measure.
  /// </summary>
  public class CompletionParameters
  {
    /// <summary>
    /// Instanciates completion parameters with defaults.
    /// </summary>
    public CompletionParameters()
    {
      // Both dates start at DateTime.MinValue, the same value as default(DateTime), so a date
      // never set stays at that value.
      InspectionDate = AnalysisDate = DateTime.MinValue;
    }

    /// <inheritdoc cref="CaptureState"/>
    public CaptureState CompleteState { get; set; }

    /// <inheritdoc cref="MpoResultCompletionStatus"/>
    public MpoResultCompletionStatus CompletionStatus { get; set; }

    /// <summary>
    /// Measuring date.
    /// </summary>
    public DateTime InspectionDate { get; set; }

    /// <summary>
    /// Analysis date.
    /// </summary>
    public DateTime AnalysisDate { get;  set; }

    /// <summary>
    /// Version of the analysis software.
    /// </summary>
    public string AnalysisSoftwareVersion { get; set; }
  }
}
