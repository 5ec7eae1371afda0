/*
 * Describes a Wi-Fi probe named by its SSID and connects to it. The probe's type, name and serial
 * number come either from a parsed FipSsid or from a raw "name:serial" SSID. Joining the network
 * is left to the INetworkConnector. Connect sends a Connect command through the command processor
 * and, on success, fills in the firmware and hardware versions, the compatibility status and
 * secondary-channel support.
 */
using System.Linq;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip
{
    public class FipDescriptorWiFiBase : FipDescriptor
    {
        /// <summary>
        /// A single instance is reused for every connect; the processor writes the status and
        /// versions into it.
        /// </summary>
        private readonly ConnectCommandValue _connectCommandValue;
        private readonly WiFiFirmwareValidatorBase _firmwareValidator;
        private readonly INetworkConnector _networkConnector;

        public string Ssid { get; private set; }

        public FipDescriptorWiFiBase(FipSsid ssidMatch, WiFiFirmwareValidatorBase firmwareValidator, INetworkConnector networkConnector)
            : base(ssidMatch.ProbeType, FipMode.WiFi, ssidMatch.Name, ssidMatch.SerialNumber)
        {
            Ssid = ssidMatch.Ssid;
            _firmwareValidator = firmwareValidator;
            _networkConnector = networkConnector;
            _connectCommandValue = new ConnectCommandValue();
        }

        /// <summary>
        /// The raw SSID must contain a colon, because the name and serial number are split from it.
        /// </summary>
        public FipDescriptorWiFiBase(string ssid, WiFiFirmwareValidatorBase firmwareValidator, INetworkConnector networkConnector)
            : base(GetFipTypeFromSsid(ssid), FipMode.WiFi, GetFipNameFromSsid(ssid), GetFipSerialNumberFromSsid(ssid))
        {
            Ssid = ssid;
            _firmwareValidator = firmwareValidator;
            _networkConnector = networkConnector;
            _connectCommandValue = new ConnectCommandValue();
        }

        public INetworkConnector NetworkConnector
        {
            get
            {
                return _networkConnector;
            }
        }

        public override int GetMaxBrightnessSupportedByFirmware()
        {
            if (FirmwareVersion.CompareTo(new System.Version(6, 2, 0, 9)) <= 0)
            {
                return 85;
            }
            return base.GetMaxBrightnessSupportedByFirmware();
        }

        public void Initialize()
        {
        }


        /// <summary>
        /// True when the SSID maps to any known probe type.
        /// </summary>
        public static bool IsFipSsid(string ssid)
        {
            return GetFipTypeFromSsid(ssid) != ProbeType.Undefined;
        }

        public static ProbeType GetFipTypeFromSsid(string ssid)
        {
            return ProbeTypeExtensions.GetProbeTypeFromName(ssid);
        }

        public static string GetFipNameFromSsid(string ssid)
        {
            return SplitSsid(ssid)[0];
        }

        public static string GetFipSerialNumberFromSsid(string ssid)
        {
            // Without a colon Split returns a single element, and indexing [1] throws
            // IndexOutOfRangeException.
            return SplitSsid(ssid)[1];
        }

        /// <summary>
        /// Matches the first of "15B", "25B" or "35B" in the model, so model "FIP-425B" with serial
        /// "123" gives "FIP-425B:123"; any other model gives an empty string.
        /// </summary>
        public static string GetSsidFromModelAndSerialNumber(string model, string serialNumber)
        {
            if (model.Contains("15B"))
            {
                model = "FIP-415B";
            }
            else if (model.Contains("25B"))
            {
                model = "FIP-425B";
            }
            else if (model.Contains("35B"))
            {
                model = "FIP-435B";
            }
            else
            {
                return string.Empty;
            }
            return string.Format("{0}:{1}", model, serialNumber);
        }

        private static string[] SplitSsid(string ssid)
        {
            return ssid.Split(':');
        }

        public virtual FipConnectionStatus Connect(ConnectParameters connectParameters, ICommandProcessor commandProcessor)
        {
            return Connect(connectParameters, commandProcessor, new TcpSocketProvider());
        }

        /// <summary>
        /// The socket provider is installed process-wide before Connect is sent, because
        /// ValidateCompatibility later switches secondary-channel use on that same provider.
        /// </summary>
        protected FipConnectionStatus Connect(ConnectParameters connectParameters, ICommandProcessor commandProcessor, SocketProviderBase socketProvider)
        {
            SocketProviderBase.Current = socketProvider;
            Dirty = true;
            commandProcessor.ProcessCommand(CommandType.Connect, _connectCommandValue);
            if (_connectCommandValue.ConnectionStatus == FipConnectionStatus.Connected)
            {
                ValidateCompatibility(connectParameters);
            }
            return _connectCommandValue.ConnectionStatus;
        }

        public virtual void Disconnect(ICommandProcessor commandProcessor)
        {
            commandProcessor.ProcessCommand(CommandType.Disconnect, commandProcessor.AckCommandValue);
        }

        public override bool IsConnected()
        {
            return _networkConnector.IsConnected(this);
        }

        #region Validation
        /// <summary>
        /// The versions are copied first because each later check depends on them.
        /// SkipFirmwareCheck only promotes TooOld to Compatible, and the China lock counts only on
        /// mobile platforms.
        /// </summary>
        protected virtual void ValidateCompatibility(ConnectParameters connectParameters)
        {
            FirmwareVersion = _connectCommandValue.FirmwareVersion;
            HardwareVersion = _connectCommandValue.HardwareVersion;
            IsChinaLock = _connectCommandValue.IsChinaLock && RunningDevice.Current.PlatformType.IsMobile();
            CompatibilityStatus = _firmwareValidator.GetCompatibilityStatus(FirmwareVersion);
            if (connectParameters.Flags.HasFlag(ConnectParameters.ConnectFlags.SkipFirmwareCheck) && 
                CompatibilityStatus == FipCompatibilityStatus.TooOld)
            {
                CompatibilityStatus = FipCompatibilityStatus.Compatible;
            }
            SupportsSecondaryChannel = FirmwareVersion >= WiFiFirmwareValidatorBase.MinimumFirmwareVersionForDualChannel;
            SocketProviderBase.Current.SecondaryChannelEnable = SupportsSecondaryChannel;
        }
        #endregion

        /// <summary>
        /// Each read returns a new provider instance.
        /// </summary>
        public override AnalysisProviderBase AnalysisProvider
        {
            get
            {
                return new Analyzer.StandardAnalysisProvider();
            }
        }

        public bool SupportsSecondaryChannel { get; private set; }
    }
}
