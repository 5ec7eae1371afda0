/*
 * Lists FIP probes by scanning for Wi-Fi access points whose SSID carries a probe model and
 * serial. GetFips starts a scan on every call before Android 9 and at most every 30 seconds after
 * that. It then reads the cached scan results, keys the matching SSIDs by serial and passes the
 * serials to the base class's MergeDescriptors. Descriptors are built through the factory only
 * when the first scan result's timestamp differs from the one last used. The static DoWifiManager
 * helpers fetch the system WifiManager on each call and are also used by NetworkConnector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Android.Content;
using Android.Net.Wifi;
using Android.OS;

using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.WiFi;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip
{
  internal class FipEnumeratorWiFi : FipEnumeratorBase
  {
    private readonly FipDescriptorFactory _descriptorFactory;
    private readonly IWiFiPermission _wiFiPermission;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first call on Android 9 and later passes the 30-second
    /// check.
    /// </summary>
    DateTime _lastScanStartTime;
    long _lastScanTimeSpan = 0;
    /// <summary>
    /// Not anchored and case-insensitive: an SSID such as "FIP-425:1234" or "fip-415b:7" matches,
    /// with the model in group 1 (FIP-425) and the serial in group 2 (1234).
    /// </summary>
    static readonly Regex validFipSsidRegex = new Regex("(FIP-4[123]5B?):(\\d+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    public FipEnumeratorWiFi(FipDescriptorFactory descriptorFactory, IWiFiPermission wiFiPermission) : base(FipMode.WiFi)
    {
      _descriptorFactory = descriptorFactory;
      _wiFiPermission = wiFiPermission;
      _lastScanStartTime = DateTime.MinValue;
    }

    public override bool Running => DoWifiManagerFunc(x => x.IsWifiEnabled);

    public override IList<FipDescriptor> GetFips(FipFilter filter)
    {
      if (!CanGetFips(filter) || !_wiFiPermission.Validate())
        return EmptyDescriptorsList;

      try
      {
        var now = DateTime.UtcNow;

        if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.P)
        {
          //Allows refreshing up from getting .net.wifi.WifiScanner$ScanStatusListener.onResults rejected -- reached max scanning frequency
          DoWifiManagerAction(x => x.StartScan());
          _lastScanStartTime = now;
        }
        else
        {
          //Android 9 (Pie) introduced a limit to how often scans can be triggered to 30sec 
          if ((now - _lastScanStartTime).TotalSeconds > 30)
          {
            _lastScanStartTime = now;
            DoWifiManagerAction(x => x.StartScan());
          }
        }

        var scanResults = DoWifiManagerFunc(x => x.ScanResults);
        if (scanResults == null)
          return EmptyDescriptorsList;

        var ssidsAndSerials = new Dictionary<string, string>();
        foreach (var result in scanResults)
        {
          var match = validFipSsidRegex.Match(result.Ssid);
          if (match.Success)
          {
            var model = match.Groups[1].Value;
            var serial = match.Groups[2].Value;

            // Keyed by serial, so two access points advertising the same serial give one entry
            // holding the last SSID seen.
            ssidsAndSerials[serial] = result.Ssid;
          }
        }

        if (ssidsAndSerials.Count > 0)
        {
          var serials = MergeDescriptors(ssidsAndSerials.Keys.ToArray());
          // The first scan result's timestamp shows whether the cached results changed since the
          // last pass, so an unchanged scan adds no descriptors again; the list is not empty here
          // because at least one SSID matched.
          if (_lastScanTimeSpan != scanResults.FirstOrDefault().Timestamp)
          {
            foreach (var serial in serials)
            {
              Descriptors.Add(_descriptorFactory.GetWiFiDescriptor(ssidsAndSerials[serial]));
            }

            _lastScanTimeSpan = scanResults.FirstOrDefault().Timestamp;
          }
        }
        else
        {
          //No fip probe found, clean up descriptors
          MergeDescriptors(new string[0]);
        }
      }
      catch (Exception ex)
      {
        Log.LogException(this, ex);

        Running = false;
        return EmptyDescriptorsList;
      }

      return Descriptors;
    }

    internal static bool DoWifiManagerAction(Action<WifiManager> action)
    {
      return DoWifiManagerFunc(wm =>
        {
          action(wm);
          return true;
        });
    }

    /// <summary>
    /// Looks up WifiManager on every call; when the service is unavailable it returns default(T),
    /// so Running reads false and GetFips gets null scan results and returns the empty list.
    /// </summary>
    internal static T DoWifiManagerFunc<T>(Func<WifiManager, T> func)
    {
      var wifiManager = (WifiManager)RunningDevice.Current.GetAppContext<Context>().GetSystemService(Context.WifiService);
      if (wifiManager != null)
      {
        var result = func(wifiManager);
        return result;
      }

      return default(T);
    }
  }
}
