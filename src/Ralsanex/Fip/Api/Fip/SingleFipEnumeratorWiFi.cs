/*
 * Detects one probe reached over TCP on the current network instead of by Wi-Fi scanning. GetFips
 * refreshes at most every 15 seconds unless the Xamarin.Essentials connectivity event has flagged
 * a change. A refresh pings with a 250 ms timeout, installs its TcpSocketProvider as
 * SocketProviderBase.Current, then asks the command processor for the model and serial. The
 * descriptor list then holds one descriptor for that probe, or is emptied when the probe does not
 * answer. Dispose unsubscribes from the connectivity event.
 */
using System;
using System.Collections.Generic;

using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.WiFi.Tcp;
using Xamarin.Essentials;

namespace Ralsanex.Fip.Api.Fip
{
  internal class SingleFipEnumeratorWiFi : FipEnumeratorBase, IDisposable
  {
    readonly ICommandProcessor _commandProcessor;
    private readonly FipDescriptorFactory _fipDescriptorFactory;
    readonly TcpSocketProvider _socketProvider;
    /// <summary>
    /// Set on the connectivity event's thread and consumed by GetFips, both under syncobj.
    /// </summary>
    bool connectivityChanged;
    readonly object syncobj = new object();
    DateTime _lastRefreshTime = DateTime.MinValue;

    public SingleFipEnumeratorWiFi(ICommandProcessor commandProcessor, FipDescriptorFactory fipDescriptorFactory) : base(FipMode.WiFi)
    {
      _commandProcessor = commandProcessor;
      _fipDescriptorFactory = fipDescriptorFactory;

      _socketProvider = new TcpSocketProvider();

      Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
    }

    private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
      lock (syncobj)
      {
        connectivityChanged = true;
      }
    }

    public void Dispose()
    {
      Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
    }

    public override bool Running => true;

    public override IList<FipDescriptor> GetFips(FipFilter filter)
    {
      if (!CanGetFips(filter))
        return EmptyDescriptorsList;

      bool refreshDescriptors = false;
      lock (syncobj)
      {
        var now = DateTime.UtcNow;
        // E.g. with the last refresh at t=0 s, a call at t=10 s skips the refresh, while a call at
        // t=16 s or any call after a connectivity change runs it; the flag and time are reset
        // inside the lock, but the slow refresh runs outside it.
        refreshDescriptors = connectivityChanged || (now - _lastRefreshTime).TotalSeconds > 15;
        if (refreshDescriptors)
        {
          connectivityChanged = false;
          _lastRefreshTime = DateTime.UtcNow;
        }
      }

      if (refreshDescriptors)
        RefreshDescriptors();

      return Descriptors;
    }

    private void RefreshDescriptors()
    {
      if (GetModelAndSerial(out string model, out string serial))
      {
        var descriptor = Descriptors.Count > 0 ? Descriptors[0] : null;
        // An unchanged, non-dirty descriptor for the same serial is kept, so repeated refreshes
        // return the same object.
        if (descriptor == null || descriptor.SerialNumber != serial || descriptor.Dirty)
        {
          Descriptors.Clear();
          var ssid = FipDescriptorWiFiBase.GetSsidFromModelAndSerialNumber(model, serial);
          Descriptors.Add(_fipDescriptorFactory.GetWiFiDescriptor(ssid));
        }
      }
      else
        Descriptors.Clear();
    }

    bool GetModelAndSerial(out string model, out string serial)
    {
      model = serial = null;

      //Probe does not answer to ping
      if (!_socketProvider.Ping(timeout: 250))
        return false;

      // Set only after the ping succeeds, so an unreachable probe leaves the current provider
      // untouched.
      SocketProviderBase.Current = _socketProvider;

      var modelCommand = new CommandValue<string>();
      _commandProcessor.ProcessCommand(CommandType.GetModel, modelCommand);
      model = modelCommand.Value;
      // An empty model ends the lookup without asking for the serial.
      if (string.IsNullOrEmpty(model))
        return false;

      var serialCommand = new CommandValue<string>();
      _commandProcessor.ProcessCommand(CommandType.GetSerial, serialCommand);
      serial = serialCommand.Value;
      return !string.IsNullOrEmpty(serial);
    }
  }
}
