/*
 * Tracks which devices may be auto-connected. It holds the one serial chosen for auto-connect,
 * which is persisted as the last used device. It also holds a list of serials excluded after a
 * user disconnect or a failed connect, and a list of devices that stopped responding while
 * connecting on mobile. The connection service calls `SetAutoConnect` on success and `Disconnect`
 * or the `AddTo` methods on failure. Device lists are then filtered with `FilterIrresponsiveFips`
 * and checked with `IsAutoConnectFip`.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Models
{
    public class FipsListInfo : NotifierObject
    {
        private string _autoConnectSerialNumber;

        private readonly IPreferencesRepository _preferencesRepository;
        private readonly UserPreferencesModel _userPreferencesModel;

        public FipsListInfo(IPreferencesRepository preferencesRepository, UserPreferencesModel userPreferencesModel)
        {
            _preferencesRepository = preferencesRepository;
            _userPreferencesModel = userPreferencesModel;
            DoNotAutoReconnectSerialNumbers = new List<string>();            
            IrresponsiveFips = new List<IrresponsiveFip>();
        }

        public List<string> DoNotAutoReconnectSerialNumbers { get; private set; }        
        public List<IrresponsiveFip> IrresponsiveFips { get; private set; }

        public string AutoConnectSerialNumber
        {
            get { return _autoConnectSerialNumber; }
            // Persists only when the value actually changes, so repeated resets do not rewrite
            // preferences.
            private set
            {
                if (_autoConnectSerialNumber == value)
                    return;

                _autoConnectSerialNumber = value;
                SaveLastUsedFip();
            }
        }

        public void SetAutoConnect(FipDescriptor fipDescriptor)
        {
            // A successful connection clears earlier penalties: the serial becomes the
            // auto-connect one and leaves both the exclusion list and the unresponsive list.
            AutoConnectSerialNumber = fipDescriptor.SerialNumber;
            DoNotAutoReconnectSerialNumbers.Remove(fipDescriptor.SerialNumber);
            var irresponsiveFip = IrresponsiveFips.FirstOrDefault(x => x.SerialNumber == fipDescriptor.SerialNumber);
            
            if (irresponsiveFip != null)
            {
                IrresponsiveFips.Remove(irresponsiveFip);
            }
        }

        public void ResetAutoConnect()
        {
            // Uses an empty string rather than null, so `IsAutoConnect` is false for any
            // descriptor with a non-empty serial.
            AutoConnectSerialNumber = string.Empty;
        }

        public bool CanAutoConnect(FipDescriptor fipDescriptor)
        {            
            // Only the exclusion list is consulted here, and unresponsive devices are handled by
            // `FilterIrresponsiveFips`.
            return !(DoNotAutoReconnectSerialNumbers.Contains(fipDescriptor.SerialNumber)) ;
        }

        public bool IsAutoConnect(FipDescriptor fipDescriptor)
        {
            return (fipDescriptor.SerialNumber == AutoConnectSerialNumber);
        }        

        public void AddToIrresponsiveFip(FipDescriptor descriptor)
        {
            AddToIrresponsiveFip(descriptor.SerialNumber);
        }

        public void AddToIrresponsiveFip(string serialNumber)
        {
            // A device that stops responding loses its auto-connect status before being recorded.
            if (AutoConnectSerialNumber == serialNumber)
            {
                ResetAutoConnect();
            }

            // Each serial is listed at most once, and an existing entry keeps its counter.
            if (!IrresponsiveFips.Exists(x => x.SerialNumber == serialNumber))
            {
                IrresponsiveFips.Add(new IrresponsiveFip(serialNumber));
            }
        }

        public void AddToNotAutoReconnectList(FipDescriptor descriptor)
        {
            AddToNotAutoReconnectList(descriptor.SerialNumber);
        }

        public void AddToNotAutoReconnectList(string serialNumber)
        {
            // An excluded device cannot stay the auto-connect choice.
            if (AutoConnectSerialNumber == serialNumber)
            {
                ResetAutoConnect();
            }

            if (!DoNotAutoReconnectSerialNumbers.Contains(serialNumber))
            {
                DoNotAutoReconnectSerialNumbers.Add(serialNumber);
            }
        }

        public void Disconnect(DisconnectReason reason, FipDescriptor descriptor)
        {
            // A user request excludes the device from auto reconnect. An unknown reason while
            // still `Connecting` on a mobile platform marks it unresponsive instead. Any other
            // reason changes nothing.
            if (reason == DisconnectReason.RequestByUser)
            {
                AddToNotAutoReconnectList(descriptor);
            }
            else if ((reason == DisconnectReason.Unknown) &&
                        (descriptor.Mode == FipMode.Connecting) && RunningDevice.Current.PlatformType.IsMobile())
            {
                AddToIrresponsiveFip(descriptor);
            }
        }

        public bool IsLastUsedProbe(FipDescriptor fipDescriptor)
        {
            return (fipDescriptor.SerialNumber == _userPreferencesModel.LastUsedFipSerialNumber);
        }

        private void SaveLastUsedFip()
        {
            // Updates the in-memory model, then writes the preference keyed by the app's package
            // name and saves the settings.
            _userPreferencesModel.LastUsedFipSerialNumber = AutoConnectSerialNumber;

            _preferencesRepository.WritePreference(RunningDevice.Current.GetAppContext<global::Android.Content.Context>().PackageName, "LastUsedFipSerialNumber", AutoConnectSerialNumber);
            _preferencesRepository.SaveSettings();
        }

        public void FilterIrresponsiveFips(IList<FipDescriptor> wiFiList)
        {
            // Iterates a copy so entries can be removed from the live list inside the loop.
            IrresponsiveFip[] irresponsiveFips = IrresponsiveFips.ToArray();

            foreach (IrresponsiveFip irresponsiveFip in irresponsiveFips)
            {
                FipDescriptor foundFip = wiFiList.FirstOrDefault(x => x.SerialNumber == irresponsiveFip.SerialNumber);
                // An entry is dropped once its device is absent from the scan or has been seen
                // more than 10 times. Otherwise the device is hidden by removing it from the
                // caller's list. Trace: starting at 0, the device is hidden on passes 1 to 11 (the
                // counter reaches 11). On pass 12 the entry is removed and the device shows again.
                if ((irresponsiveFip.ConsecutiveView > 10) || (foundFip == null))
                {
                    IrresponsiveFips.Remove(irresponsiveFip);                
                }
                else
                {
                    irresponsiveFip.ConsecutiveView += 1;
                    wiFiList.Remove(foundFip);
                }
            }
        }

        public bool IsAutoConnectFip(FipDescriptor fipDescriptor)
        {
            // Excluded devices are never auto-connected. Otherwise `LAN` accepts only `Connected`
            // devices, `LAST_USED` only the last used serial, and `All` either one. Any other
            // type, including off, gives false.
            if(CanAutoConnect(fipDescriptor))
            {
                switch(_userPreferencesModel.AutoConnectType)
                {
                    case AutoConnectType.LAN:
                        return fipDescriptor.Mode == FipMode.Connected;
                    case AutoConnectType.LAST_USED:
                        return IsLastUsedProbe(fipDescriptor);
                    case AutoConnectType.All:
                        return fipDescriptor.Mode == FipMode.Connected || IsLastUsedProbe(fipDescriptor);
                    default:
                        return false;
                }
            }
            return false;
        }
    }
}
