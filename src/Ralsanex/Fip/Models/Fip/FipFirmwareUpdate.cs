/*
 * Tracks the state of a firmware update. Started, Progress and Completed are set through
 * NotifierObject.ChangeProperty with their property-name constants, while Failed is a plain
 * auto-property that bypasses it.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
  public class FipFirmwareUpdate : NotifierObject
  {
    public static string PropertyProgress = "Progress";
    public static string PropertyCompleted = "Completed";
    public static string PropertyStarted = "Started";

    private int _progress;
    private bool _started;
    private bool _completed;

    public bool Started
    {
      get { return _started; }
      set { ChangeProperty(PropertyStarted, value, ref _started); }
    }

    public int Progress
    {
      get { return _progress; }
      set { ChangeProperty(PropertyProgress, value, ref _progress); }
    }

    public bool Completed
    {
      get { return _completed; }
      set { ChangeProperty(PropertyCompleted, value, ref _completed); }
    }

    public bool Failed { get; set; }
  }
}
