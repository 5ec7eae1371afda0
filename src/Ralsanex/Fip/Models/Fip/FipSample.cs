/*
 * Holds the latest readings from a connected probe: connection status, focus and battery figures,
 * malfunction code and capture button state. Focus and battery values come from a FocusUpdater and
 * a BatteryUpdater owned by the sample, which write their results back into it. Their running
 * state therefore lasts as long as the sample. The capture button can be intercepted once: a
 * registered action runs on the next press instead of that press being recorded.
 */
using System;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
  public class FipSample : NotifierObject
  {
    public static readonly string PropertyConnectionStatus = "ConnectionStatus";

    private readonly FocusUpdater _probeFocusUpdater;
    private readonly BatteryUpdater _batteryUpdater;

    public int UpdateCount { get; set; }
    public bool AutoFocusInProgress { get; set; }

    public bool AutoFocusTimeout { get; set; }

    public int Focus { get; set; }
    public int FocusMax { get; set; }
    public FocusLikeliness FocusQuality { get; set; }

    public int BatteryLevel { get; set; }
    public bool BatteryRecharging { get; set; }
    public int RemainingMinute { get; set; }
    public bool IsBatteryLevelCritical { get; set; }

    public FipSample()
    {
      _probeFocusUpdater = new FocusUpdater();
      _batteryUpdater = new BatteryUpdater();
    }

    private bool _captureButtonPressed;
    private FipConnectionStatus _connectionStatus;

    public FipConnectionStatus ConnectionStatus
    {
      get { return _connectionStatus; }
      set { ChangeProperty(PropertyConnectionStatus, value, ref _connectionStatus); }
    }

    public void UpdateFocus(int focus, bool multiFiber, bool autoFocusManualOverride)
    {
      // Stored before the focus update runs, so it is in place when the updater writes into this
      // sample.
      AutoFocusManualOverride = autoFocusManualOverride;
      _probeFocusUpdater.Update(this, focus, multiFiber);
    }

    public void UpdateBattery(int level, int temperature, bool recharging, ProbeType fipType)
    {
      _batteryUpdater.Update(this, level, temperature, recharging, fipType);
    }

    public int Malfunction { get; set; }

    public bool AutoFocusManualOverride { get; private set; }

    private Action _interceptCaptureAction;

    /// <summary>
    /// Assigning false never triggers the interception path, so any registered action stays
    /// pending.
    /// </summary>
    public void DismissCaptureButton()
    {
      CaptureButtonPressed = false;
    }

    /// <summary>
    /// Replaces any action registered earlier; only one can be pending.
    /// </summary>
    public void InterceptCaptureButton(Action interceptCaptureAction)
    {
      _interceptCaptureAction = interceptCaptureAction;
    }

    public bool CaptureButtonPressed
    {
      set
      {
        // The action runs once and is then cleared, and the press is not recorded, so
        // CaptureButtonPressed keeps its previous value.
        if (value && _interceptCaptureAction != null)
        {
          _interceptCaptureAction();
          _interceptCaptureAction = null;
          return;
        }

        _captureButtonPressed = value;
      }

      get { return _captureButtonPressed; }
    }
  }

}
