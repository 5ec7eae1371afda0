/*
 * Keeps per-probe settings, keyed by serial number, in one ProbeConfiguration that is loaded on
 * first use from the probes settings file. An unknown serial number gets a default ProbeInfo,
 * which is added to the list at once. Each save only updates the in-memory list and restarts a
 * one-shot timer; when the timer fires, the whole configuration is written under the same lock, so
 * a burst of saves ends in one write. With no file path set, nothing is loaded or written.
 */
namespace Ralsanex.Fip.Api.Serialization.Probes
{
  using System.Linq;
  using System.Threading;
  using Ralsanex.Fip.Models;
  using Ralsanex.Fip.Models.Fip;
  using Ralsanex.Fip.Models.Services;
  using Ralsanex.Fip.Models.Tests;
  using Ralsanex.Fip.Serialization;

  internal class ProbeConfigurationRepository : ConfigurationStorage<ProbeConfiguration>, IProbeConfigurationRepository
  {
    #region Constructors

    public ProbeConfigurationRepository(IFilesInfo filesInfo)
    {
      _configurationFilePath = filesInfo.ProbesSettingsFilePath;
      // Created stopped, with an infinite due time and period. RestartSaveTimer arms it.
      _saveTimer = new Timer(SaveTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
    }
    #endregion

    #region IProbeConfigurationRepository

    public const bool DefaultAutoAnalysisEnabled    = true;
    public const bool DefaultAutoCenterEnabled      = true;
    public const bool DefaultAutoFocusEnabled       = true;
    public const bool DefaultAutoCaptureEnabled     = true;
    public const Tip  DefaultTip                    = Tip.Disable;

    public ProbeInfo GetProbeInfo(string serialNumber)
    {
      // Returns the stored instance itself, so callers who edit it change the cached configuration
      // directly.
      if(this.GetProbeConfig().ProbesList.FirstOrDefault(x => x.SerialNumber == serialNumber) is ProbeInfo info)
        return info;

      return GetDefaultProbeInfo(serialNumber);
    }

    public ProbeInfo GetDefaultProbeInfo(string serialNumber)
    {
      var info = new ProbeInfo(serialNumber)
        {
          AutoAnalysisEnabled   = DefaultAutoAnalysisEnabled,
          AutoCenterEnabled     = DefaultAutoCenterEnabled,
          AutoFocusEnabled      = DefaultAutoFocusEnabled,
          AutoCaptureEnabled    = DefaultAutoCaptureEnabled,
          Tip                   = DefaultTip,
          Brightness            = 50,
        };

      // The default is registered immediately, so a second lookup of the same serial number finds
      // it instead of building another.
      SaveProbeInfo(info);

      return info;
    }

    public ProbeInfo LoadProbeInfo(string serialNumber)
    {
      return this.GetProbeInfo(serialNumber);
    }

    public void SaveProbeInfo(ProbeInfo probeInfo)
    {
      lock (_syncRoot)
      {
        // An existing entry is never replaced. Because GetProbeInfo hands out the stored object,
        // edits are already in the list, and only the timer restart matters.
        if (!this.GetProbeConfig().ProbesList.Exists(x => x.SerialNumber == probeInfo.SerialNumber))
                _probesConfig.ProbesList.Add(probeInfo);

        if (!string.IsNullOrEmpty(_configurationFilePath))
          this.RestartSaveTimer();
            }
        }

    private void RestartSaveTimer()
    {
      // Due time 1000 ms and period -1 (no repeat), so each call pushes the single pending write
      // back by a full second.
      _saveTimer.Change(SaveTimerValue, -1);
    }

    private void SaveTimerCallback(object state)
    {
      lock (_syncRoot)
      {
                // Runs on a timer thread. The lock keeps the write from overlapping changes made
                // through SaveProbeInfo or SaveParameters.
                this.SaveConfiguration(_probesConfig, _configurationFilePath);
      }
    }

    public void LoadParameters(string serialNumber, TestParameters parameters)
    {
      // A lock is reentrant for the same thread, so the nested lock reached through
      // GetDefaultProbeInfo and SaveProbeInfo does not block.
      lock(_syncRoot)
      {
        var probeInfo = LoadProbeInfo(serialNumber);
        parameters.AutoCaptureSf  = probeInfo.AutoCaptureEnabled;
        parameters.AutoFocus      = probeInfo.AutoFocusEnabled;
        parameters.AutoCenterSf   = probeInfo.AutoCenterEnabled;
        parameters.Brightness = probeInfo.Brightness;
      }
      }

    public void SaveParameters(string serialNumber, TestParameters parameters)
      {
      lock (_syncRoot)
      {
        var probeInfo = this.GetProbeInfo(serialNumber);
        probeInfo.AutoCenterEnabled   = parameters.AutoCenterSf;
        probeInfo.AutoFocusEnabled    = parameters.AutoFocus;
        probeInfo.AutoCaptureEnabled  = parameters.AutoCaptureSf;
        probeInfo.Brightness = parameters.Brightness;
        SaveProbeInfo(probeInfo);
      }
    }

    #endregion

    #region Private

    private ProbeConfiguration GetProbeConfig()
    {
      if (_probesConfig == null)
      {
        // A missing path or a null load result gives an empty configuration rather than null.
        if(string.IsNullOrEmpty(_configurationFilePath))
          _probesConfig = new ProbeConfiguration();
        else
        _probesConfig = LoadConfiguration(_configurationFilePath) ?? new ProbeConfiguration();
        }

      return _probesConfig;
    }

    private readonly string _configurationFilePath;
    private readonly Timer _saveTimer;
    private const int SaveTimerValue = 1000;

    #endregion

    #region Fields

    private ProbeConfiguration _probesConfig;
    readonly object _syncRoot = new object();

    #endregion
  }
}
