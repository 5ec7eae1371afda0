/*
 * Joins the device to a probe's open Wi-Fi network and waits for the platform to confirm the join.
 * Connect(descriptor) prepares and enables a network configuration, then blocks for up to 10
 * seconds on _connectionEvent. The event is set by CancelConnection, or once the connected SSID
 * matches _waitingConnectionNetworkSsid: by OnWifiChange through the network callback on API 23
 * and later, or by OnReceive through the connectivity broadcast on older versions. The SSID
 * connected before a probe is kept so Disconnect can return to it, and DeleteNetworkConfig removes
 * configurations added here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;

using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip
{
  internal class NetworkConnector : BroadcastReceiver, INetworkConnector
  {
    /// <summary>
    /// Serializes Connect, Disconnect, CancelConnection and DeleteNetworkConfig.
    /// </summary>
    readonly object _lock;
    /// <summary>
    /// Held with surrounding quotes, the form compared against WifiConfiguration.Ssid.
    /// </summary>
    string _currentNetworkSsid;
    /// <summary>
    /// Set after AddNetwork succeeds in Connect(string); DeleteNetworkConfig removes the
    /// configuration for _currentNetworkSsid only while this is true, then clears it.
    /// </summary>
    bool _currentNetworkConfigCreated;
    /// <summary>
    /// Non-empty while a connection is awaited; the callbacks and CancelConnection compare the
    /// reported SSID against it and clear it before setting the event.
    /// </summary>
    string _waitingConnectionNetworkSsid;
    /// <summary>
    /// The SSID connected before switching to a probe; it is left empty when that network was
    /// itself a probe, so Disconnect does not reconnect to one.
    /// </summary>
    string _previousNetworkSsid;
    /// <summary>
    /// Auto-reset, so one Set releases one WaitOne; Connect resets it first so a stale signal
    /// cannot end the next wait.
    /// </summary>
    readonly AutoResetEvent _connectionEvent;
    readonly Context _context;
    readonly ConnectivityManager _connManager;
    readonly WifiManager _wifiManager;

    public NetworkConnector()
    {
      _lock = new object();
      _connectionEvent = new AutoResetEvent(false);
      _context = RunningDevice.Current.GetAppContext<Context>();
      // Before API 23 this broadcast drives connection detection; from API 23 on, OnReceive
      // returns early and the network callback below takes over.
      _context.RegisterReceiver(this, new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"));

      _connManager = (ConnectivityManager)_context.GetSystemService(Context.ConnectivityService);
      if ((int)Build.VERSION.SdkInt >= 23)
      {
        var request = new NetworkRequest.Builder().AddTransportType(TransportType.Wifi).Build();
        var callback = new MyNetworkCallBack(OnWifiChange);
        _connManager.RegisterNetworkCallback(request, callback);
      }

      _wifiManager = (WifiManager)_context.GetSystemService(Context.WifiService);
    }

    private void OnWifiChange(Network network)
    {
      //Remove custom process network
      if (network == null && (int)Build.VERSION.SdkInt >= 23)
      {
        // A null network comes from OnLost or OnUnavailable; clearing the binding lets traffic use
        // the default network again.
        Log.LogInfo(this, "Removing process network binding");
        _connManager.BindProcessToNetwork(null);
      }

      var wifiInfo = _wifiManager.ConnectionInfo;
      LogWifiEvent(wifiInfo);

      // A NetworkId of -1 means no network is associated, so nothing is bound or matched.
      if (wifiInfo == null || wifiInfo.NetworkId == -1)
        return;

      var ssid = wifiInfo.SSID;

      // Bind to FIP network otherwise messages sent to device to not actually go the probe, at least not in Android 8
      if ((int)Build.VERSION.SdkInt >= 23 && FipDescriptorWiFiBase.IsFipSsid(ssid))
      {
        Log.LogInfo(this, "Binding process to " + ssid);
        _connManager.BindProcessToNetwork(network);
      }

      if (string.IsNullOrEmpty(_waitingConnectionNetworkSsid))
        return;

      // Containment rather than equality: the waiting SSID is quoted, e.g. "\"FIP-425:12\"", and
      // it contains the reported SSID whether or not the platform adds quotes.
      if (_waitingConnectionNetworkSsid.Contains(ssid))
      {
        Log.LogInfo(this, "Connection event set for ssid:" + ssid);
        _waitingConnectionNetworkSsid = string.Empty;
        _connectionEvent.Set();
      }
    }

    public override void OnReceive(Context context, Intent intent)
    {
      LogConnectivity(context);

      // From API 23 the network callback does the matching, so this path stops after
      // LogConnectivity.
      if ((int)Build.VERSION.SdkInt >= 23)
        return;

      try
      {
        var networkInfo = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;

        if (networkInfo != null && networkInfo.IsConnected)
        {
          if (networkInfo.Type == ConnectivityType.Wifi)
          {
            var wifiManager = (WifiManager)context.GetSystemService(Context.WifiService);
            if (wifiManager != null)
            {
              var wifiInfo = wifiManager.ConnectionInfo;
              if (wifiInfo != null)
              {
                var ssid = wifiInfo.SSID;

                if (string.IsNullOrEmpty(_waitingConnectionNetworkSsid))
                  return;

                if (_waitingConnectionNetworkSsid.Contains(ssid))
                {
                  Log.LogInfo(this, "Connection event set for ssid:" + ssid);
                  _waitingConnectionNetworkSsid = string.Empty;
                  _connectionEvent.Set();
                }
              }
            }
          }
          else
            Log.LogInfo(this, "Connected to non-wifi network");
        }
      }
      catch (Exception ex)
      {
        Log.LogException(this, ex);
      }
    }

    void LogConnectivity(Context context)
    {
      List<string> data = new List<string>();
      data.Add("CONNECTIVITY_ACTION");

      var activeNetwork = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;

      if (activeNetwork != null)
      {
        var type = activeNetwork.Type;
        data.Add("NetType:" + type.ToString());

        if (type == ConnectivityType.Wifi)
        {
          var wifiManager = (WifiManager)context.GetSystemService(Context.WifiService);
          if (wifiManager != null)
          {
            var wifiInfo = wifiManager.ConnectionInfo;
            if (wifiInfo != null)
            {
              data.Add("ssid:" + wifiInfo.SSID);
            }
          }
        }
      }
      else
        data.Add("NO NETWORK");
    }

    void LogWifiEvent(WifiInfo wifiInfo)
    {
      List<string> data = new List<string>();
      data.Add("WIFI_EVENT");

      if (wifiInfo != null)
      {
        data.Add(string.Format("ssid:{0}, networkID:{1}",
          wifiInfo.SSID, wifiInfo.NetworkId));
      }
    }

    public void CancelConnection(FipDescriptor descriptor)
    {
      lock (_lock)
      {
        string ssid = GetSsid(descriptor);
        // Cancels only a wait still pending for this descriptor's SSID; once a callback has
        // cleared the waiting SSID, the join has already been signalled.
        if (!string.IsNullOrEmpty(_waitingConnectionNetworkSsid) && _waitingConnectionNetworkSsid.Contains(ssid)) 
        {
          _waitingConnectionNetworkSsid = string.Empty;
          // Releases the thread blocked in WaitConnection before the configuration is deleted.
          _connectionEvent.Set();

          Log.LogInfo(this, "Cancel network connection");
          DeleteNetworkConfig();
        }
        else
          Log.LogInfo(this, "Too late to cancel network connection");
      }
    }

    public void Disconnect(FipDescriptor descriptor)
    {
      Disconnect(descriptor, true);
    }

    public void Disconnect(FipDescriptor descriptor, bool reconnectToPreviousNetwork)
    {
      lock (_lock)
      {
        Log.LogInfo(this, "Disconnect network");
        FipEnumeratorWiFi.DoWifiManagerFunc(x => x.Disconnect());

        if (reconnectToPreviousNetwork && !string.IsNullOrEmpty(_previousNetworkSsid))
          Connect(_previousNetworkSsid);
      }

      // Runs after this method's lock is released; DeleteNetworkConfig takes the lock itself.
      DeleteNetworkConfig();
    }

    void DeleteNetworkConfig()
    {
      lock (_lock)
      {
        if (_currentNetworkConfigCreated)
        {
          RemoveNetwork(_currentNetworkSsid);
          _currentNetworkConfigCreated = false;
        }
      }
    }

    public bool Connect(FipDescriptor descriptor)
    {
      lock (_lock)
      {
        Log.LogInfo(this, "Connect probe");
        // Reset for each attempt; Connect(string) sets it again only if it adds a configuration.
        _currentNetworkConfigCreated = false;
        // Quoted because configured networks store ASCII SSIDs in quotes, and Connect(string)
        // looks the configuration up by this exact form.
        _currentNetworkSsid = string.Format("\"{0}\"", GetSsid(descriptor));
        _connectionEvent.Reset();
        if (!Connect(_currentNetworkSsid))
          return false;
      }

      // The lock is released before waiting so that CancelConnection, which also takes it, can end
      // the wait.
      SynchronizeWithUiThread();

      return WaitConnection();
    }

    bool Connect(string ssid)
    {
      Log.LogInfo(this, "Connect network: " + ssid);
      var networkConfig = FipEnumeratorWiFi.DoWifiManagerFunc(x => x.ConfiguredNetworks.FirstOrDefault(network => network.Ssid == ssid));

      bool removed = true;
      // An existing probe configuration is removed so a fresh one gets added; a saved non-probe
      // network such as "\"Home\"", or a probe configuration whose removal fails, is reused as is
      // because removed stays false.
      if (networkConfig != null)
        removed = FipDescriptorWiFiBase.IsFipSsid(ssid.Trim('"')) && _wifiManager.RemoveNetwork(networkConfig.NetworkId);


      var connectedSSID = FipEnumeratorWiFi.DoWifiManagerFunc(x => x.ConnectionInfo.SSID);
      _previousNetworkSsid = FipDescriptorWiFiBase.IsFipSsid(connectedSSID) ? string.Empty : connectedSSID;
      if (removed)
      {
        //network does not exist so create a configuration
        WifiConfiguration newProbeConfig = new WifiConfiguration();
        // High priority and open key management (KeyMgmt.None): the probe network is created
        // without a password.
        newProbeConfig.Priority = 99999;
        newProbeConfig.Ssid = ssid;
        newProbeConfig.AllowedKeyManagement.Set((int)KeyMgmt.None);

        // AddNetwork returns -1 on failure.
        if (FipEnumeratorWiFi.DoWifiManagerFunc(x => x.AddNetwork(newProbeConfig)) == -1)
          return false;

        _currentNetworkConfigCreated = true;
      }

      // Looked up again to get the NetworkId of the configuration just added or kept.
      networkConfig = FipEnumeratorWiFi.DoWifiManagerFunc(x => x.ConfiguredNetworks.FirstOrDefault(network => network.Ssid == ssid));
      if (networkConfig == null)
        return false;

      //Required to forget saved preferedNetworkId
      if (!FipEnumeratorWiFi.DoWifiManagerFunc(x => x.Disconnect()))
        return false;

      // Set before EnableNetwork so that a connection event arriving during the calls below is
      // already matched.
      _waitingConnectionNetworkSsid = ssid;
      // Passing true disables the other configured networks so the device joins this one.
      if (!FipEnumeratorWiFi.DoWifiManagerFunc(x => x.EnableNetwork(networkConfig.NetworkId, true)))
        return false;

      if (!FipEnumeratorWiFi.DoWifiManagerFunc(x => x.Reassociate()))
        return false;

      SynchronizeWithUiThread();

      return true;
    }

    bool WaitConnection()
    {
      string suffix = string.Format("(ssid:{0})", _currentNetworkSsid);

      Log.LogInfo(this, "WAIT Connection event " + suffix);
      // Waits up to 10 seconds; clearing the waiting SSID on timeout stops a late callback from
      // matching this attempt.
      if (!_connectionEvent.WaitOne(10000))
      {
        Log.LogInfo(this, "WAIT Connection event timeout " + suffix);

        _waitingConnectionNetworkSsid = string.Empty;

        return false;
      }

      Log.LogInfo(this, "WAIT Connection event was set " + suffix);

      return true;
    }

    bool RemoveNetwork(string ssid)
    {
      var networkConfig = FipEnumeratorWiFi.DoWifiManagerFunc(x => x.ConfiguredNetworks.FirstOrDefault(network => network.Ssid == ssid));
      if (networkConfig == null)
        return false;

      if (FipEnumeratorWiFi.DoWifiManagerFunc(x => x.RemoveNetwork(networkConfig.NetworkId)))
      {
        return true;
      }

      return false;
    }

    public void SynchronizeWithUiThread()
    {
      TaskRunner.Current.RunOnUiThreadAndSynchronize(() => { });
    }

    public bool IsConnected(FipDescriptor descriptor)
    {
      var ssid = GetSsid(descriptor);

      var wifiInfo = _wifiManager.ConnectionInfo;
      // Containment lets the bare descriptor SSID match the quoted form that WifiInfo reports.
      return wifiInfo != null && !string.IsNullOrEmpty(wifiInfo.SSID) && wifiInfo.SSID.Contains(ssid);
    }

    string GetSsid(FipDescriptor descriptor)
    {
      // Throws InvalidCastException for a descriptor that is not a FipDescriptorWiFiBase.
      return ((FipDescriptorWiFiBase)descriptor).Ssid;
    }

    List<NetworkInfo> GetWiFiNetworkInfos()
    {
      var networkInfos = new List<NetworkInfo>();

      var manager = _connManager;
      if (manager == null)
        return networkInfos;

      if ((int)Build.VERSION.SdkInt >= 23)
      {
        var networks = manager.GetAllNetworks();

        foreach (var network in networks)
        {
          var networkInfo = manager.GetNetworkInfo(network);
          if (networkInfo.Type == ConnectivityType.Wifi)
            networkInfos.Add(networkInfo);
        }

        return networkInfos;
      }
      
      return manager.GetAllNetworkInfo().Where(x => x.Type == ConnectivityType.Wifi).ToList();
    }

    /// <summary>
    /// Forwards Wi-Fi network changes: OnAvailable passes the network, while OnLost and
    /// OnUnavailable pass null, which OnWifiChange takes as the cue to drop the process binding.
    /// </summary>
    private class MyNetworkCallBack : ConnectivityManager.NetworkCallback
    {
      private readonly Action<Network> _onWifiChange;

      public MyNetworkCallBack(Action<Network> onWifiChange)
      {
        _onWifiChange = onWifiChange;
      }

      public override void OnAvailable(Network network)
      {
        base.OnAvailable(network);

        if (_onWifiChange != null)
          _onWifiChange(network);
      }

      public override void OnLost(Network network)
      {
        _onWifiChange(null);
        base.OnLost(network);
      }

      public override void OnUnavailable()
      {
        _onWifiChange(null);
        base.OnUnavailable();
      }
    }
  }
}
