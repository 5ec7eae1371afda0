// Stand-in for Mono.Android (Android.Net, Android.Net.Wifi, Android.Telephony), written from the program's callers.
// The phone's radio is a device: it never touches a real radio or binds a real network, it answers from the host's setting.
// Host hooks: WifiManager.HostWifiEnabled, WifiManager.HostNetworksInRange (SSIDs a scan finds), WifiManager.HostConnect(ssid) /
// HostDisconnect() (the phone joins or leaves a network by itself), WifiManager.ConnectedSsid, TelephonyManager.HostSimState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Net
{
    /// <summary>A uri: scheme:[//authority]path[?query][#fragment].</summary>
    public class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            var rest = text;
            var hash = rest.IndexOf('#');
            if (hash >= 0)
            {
                Fragment = System.Uri.UnescapeDataString(rest.Substring(hash + 1));
                rest = rest.Substring(0, hash);
            }

            var colon = rest.IndexOf(':');
            var slash = rest.IndexOf('/');
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = rest.Substring(0, colon);
                rest = rest.Substring(colon + 1);
                IsOpaque = !rest.StartsWith("/");
            }

            if (!IsOpaque && rest.StartsWith("//"))
            {
                rest = rest.Substring(2);
                var end = rest.IndexOfAny(new[] { '/', '?' });
                Authority = end < 0 ? rest : rest.Substring(0, end);
                rest = end < 0 ? string.Empty : rest.Substring(end);
            }

            var question = rest.IndexOf('?');
            if (question >= 0 && !IsOpaque)
            {
                Query = System.Uri.UnescapeDataString(rest.Substring(question + 1));
                rest = rest.Substring(0, question);
            }

            EncodedPath = rest;
        }

        public static Uri Parse(string uriString)
        {
            // A null string parses as an empty uri here, unlike Android, whose Uri.parse throws on
            // null.
            return new Uri(uriString ?? string.Empty);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));
        }

        /// <summary>content://AUTHORITY/segment/segment... with each segment encoded.</summary>
        public static Uri FromParts(string scheme, string authority, IEnumerable<string> segments)
        {
            return new Uri(scheme + "://" + authority + "/" + string.Join("/", segments.Select(System.Uri.EscapeDataString)));
        }

        public string Scheme { get; }

        public string Authority { get; }

        public string Host => Authority?.Split('@').Last().Split(':')[0];

        public string EncodedPath { get; }

        /// <summary>True for scheme:rest uris such as mailto:, which have no path.</summary>
        public bool IsOpaque { get; }

        public string Path => IsOpaque ? null : System.Uri.UnescapeDataString(EncodedPath);

        public string Query { get; }

        public string Fragment { get; }

        public IList<string> PathSegments => (IsOpaque ? string.Empty : EncodedPath).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public string GetQueryParameter(string key)
        {
            // The query is unescaped before it is split on '&' and '=', so an escaped '&' or '='
            // inside a value splits it here, unlike Android, which splits first and then decodes
            // each value. An opaque uri gives null here, where Android throws
            // UnsupportedOperationException.
            return Query?.Split('&').Select(x => x.Split(new[] { '=' }, 2)).Where(x => x[0] == key).Select(x => x.Length > 1 ? x[1] : string.Empty).FirstOrDefault();
        }

        public override bool Equals(object obj)
        {
            return obj is Uri other && other._text == _text;
        }

        public override int GetHashCode()
        {
            return _text.GetHashCode();
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Ethernet = 9
    }

    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Bluetooth = 2,
        Ethernet = 3
    }

    public class Network : Java.Lang.Object
    {
        internal Network(int netId, string ssid)
        {
            NetId = netId;
            Ssid = ssid;
        }

        public int NetId { get; }

        internal string Ssid { get; }

        public override bool Equals(object obj) => obj is Network other && other.NetId == NetId;

        public override int GetHashCode() => NetId;

        public override string ToString() => NetId.ToString();
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type, bool connected, string extraInfo)
        {
            Type = type;
            IsConnected = connected;
            ExtraInfo = extraInfo;
        }

        public ConnectivityType Type { get; }

        public string TypeName => Type == ConnectivityType.Wifi ? "WIFI" : Type.ToString().ToUpperInvariant();

        public bool IsConnected { get; }

        public bool IsConnectedOrConnecting => IsConnected;

        /// <summary>
        /// Fixed at true here, and connecting always equals connected. Android reports the
        /// network's real state.
        /// </summary>
        public bool IsAvailable => true;

        public string ExtraInfo { get; }
    }

    public class NetworkRequest : Java.Lang.Object
    {
        private NetworkRequest(IReadOnlyCollection<TransportType> transports)
        {
            Transports = transports;
        }

        public IReadOnlyCollection<TransportType> Transports { get; }

        public class Builder : Java.Lang.Object
        {
            private readonly List<TransportType> _transports = new List<TransportType>();

            public Builder AddTransportType(TransportType transportType)
            {
                _transports.Add(transportType);
                return this;
            }

            public NetworkRequest Build() => new NetworkRequest(_transports.ToList());
        }
    }

    /// <summary>Answers from the WiFi the host sets; callbacks hear of joins and leaves.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        private static readonly List<NetworkCallback> Callbacks = new List<NetworkCallback>();

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }

            public virtual void OnLost(Network network)
            {
            }

            public virtual void OnUnavailable()
            {
            }
        }

        /// <summary>The network the process is bound to (recorded only: nothing is really bound).</summary>
        public Network BoundNetworkForProcess { get; private set; }

        public Network ActiveNetwork => Android.Net.Wifi.WifiManager.CurrentNetwork;

        public NetworkInfo ActiveNetworkInfo => ActiveNetwork == null ? null : GetNetworkInfo(ActiveNetwork);

        /// <summary>
        /// Only the WiFi network is ever listed here, so mobile data never appears, unlike Android,
        /// which lists every network the phone has.
        /// </summary>
        public Network[] GetAllNetworks() => ActiveNetwork == null ? new Network[0] : new[] { ActiveNetwork };

        public NetworkInfo GetNetworkInfo(Network network)
        {
            return network == null ? null : new NetworkInfo(ConnectivityType.Wifi, network.Equals(ActiveNetwork), "\"" + network.Ssid + "\"");
        }

        public NetworkInfo[] GetAllNetworkInfo() => GetAllNetworks().Select(GetNetworkInfo).ToArray();

        public bool BindProcessToNetwork(Network network)
        {
            BoundNetworkForProcess = network;
            // Always true here. Android returns false when the network is no longer valid.
            return true;
        }

        /// <summary>
        /// The request is ignored here: every callback hears each WiFi join and leave, whatever
        /// transports it asked for. Android only reports networks that match the request.
        /// </summary>
        public void RegisterNetworkCallback(NetworkRequest request, NetworkCallback callback)
        {
            lock (Callbacks)
            {
                Callbacks.Add(callback);
            }

            var current = ActiveNetwork;
            if (current != null)
            {
                Task.Run(() => callback.OnAvailable(current));
            }
        }

        public void UnregisterNetworkCallback(NetworkCallback callback)
        {
            lock (Callbacks)
            {
                Callbacks.Remove(callback);
            }
        }

        /// <summary>Tells the callbacks and the CONNECTIVITY_CHANGE receivers that the WiFi joined (network) or left (lost).</summary>
        internal static void Notify(Network network, Network lost)
        {
            List<NetworkCallback> callbacks;
            lock (Callbacks)
            {
                callbacks = Callbacks.ToList();
            }

            Task.Run(() =>
            {
                foreach (var callback in callbacks)
                {
                    if (lost != null)
                    {
                        callback.OnLost(lost);
                    }

                    if (network != null)
                    {
                        callback.OnAvailable(network);
                    }
                }

                Android.App.Application.Context.SendBroadcast(new Intent("android.net.conn.CONNECTIVITY_CHANGE"));
            });
        }
    }
}

namespace Android.Net.Wifi
{
    public enum WifiMode
    {
        Full = 1,
        ScanOnly = 2,
        FullHighPerf = 3,
        FullLowLatency = 4
    }

    public enum KeyMgmt
    {
        None = 0,
        WpaPsk = 1,
        WpaEap = 2,
        Ieee8021x = 3
    }

    public class ScanResult : Java.Lang.Object
    {
        public string Ssid { get; set; }
        public string Bssid { get; set; }
        public int Level { get; set; }
        public int Frequency { get; set; }
        public long Timestamp { get; set; }
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        /// <summary>The SSID in quotes, as Android keeps it.</summary>
        public string Ssid { get; set; }
        public string Bssid { get; set; }
        public string PreSharedKey { get; set; }
        public int NetworkId { get; set; } = -1;
        public int Priority { get; set; }
        public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();
    }

    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo(string ssid, int networkId)
        {
            SSID = ssid == null ? "<unknown ssid>" : "\"" + ssid + "\"";
            NetworkId = networkId;
        }

        public string SSID { get; }

        public int NetworkId { get; }

        /// <summary>
        /// BSSID and Rssi are fixed placeholder values here while connected, unlike Android, which
        /// reports the access point's real BSSID and signal.
        /// </summary>
        public string BSSID => NetworkId == -1 ? null : "02:00:00:00:00:00";

        public int Rssi => NetworkId == -1 ? -127 : -50;
    }

    /// <summary>The phone's WiFi: networks in range, configured networks and the connection come from the host's setting.</summary>
    public class WifiManager : Java.Lang.Object
    {
        private static readonly object Lock = new object();
        private static readonly List<WifiConfiguration> Configured = new List<WifiConfiguration>();
        private static List<ScanResult> _scanResults = new List<ScanResult>();
        private static int _nextNetworkId;
        private static int _selectedNetworkId = -1;
        private static Network _current;

        public static bool HostWifiEnabled { get; set; } = true;

        /// <summary>The SSIDs (without quotes) a scan finds.</summary>
        public static List<string> HostNetworksInRange { get; } = new List<string>();

        public static string ConnectedSsid => _current?.Ssid;

        internal static Network CurrentNetwork => _current;

        /// <summary>Host hook: the phone joins this network (without quotes), as if the user picked it.</summary>
        public static void HostConnect(string ssid)
        {
            Network lost, joined;
            lock (Lock)
            {
                lost = _current;
                _current = joined = new Network(100 + ++_nextNetworkId, ssid);
            }

            Android.Net.ConnectivityManager.Notify(joined, lost);
        }

        /// <summary>Host hook: the phone leaves its network.</summary>
        public static void HostDisconnect()
        {
            Network lost;
            lock (Lock)
            {
                lost = _current;
                _current = null;
            }

            if (lost != null)
            {
                Android.Net.ConnectivityManager.Notify(null, lost);
            }
        }

        public bool IsWifiEnabled => HostWifiEnabled;

        /// <summary>
        /// Always applied and true here. On Android 10 and later, Android refuses this for ordinary
        /// apps and returns false.
        /// </summary>
        public bool SetWifiEnabled(bool enabled)
        {
            HostWifiEnabled = enabled;
            if (!enabled)
            {
                HostDisconnect();
            }

            return true;
        }

        public WifiInfo ConnectionInfo
        {
            get
            {
                var current = _current;
                if (current == null)
                {
                    return new WifiInfo(null, -1);
                }

                lock (Lock)
                {
                    var config = Configured.FirstOrDefault(x => x.Ssid == "\"" + current.Ssid + "\"");
                    return new WifiInfo(current.Ssid, config?.NetworkId ?? current.NetId);
                }
            }
        }

        public bool StartScan()
        {
            if (!HostWifiEnabled)
            {
                return false;
            }

            var now = System.Environment.TickCount64 * 1000;
            lock (Lock)
            {
                // Results are ready as soon as StartScan returns, and no scan-results broadcast is
                // sent. Android fills the results later and announces them. BSSID, level and
                // frequency are fixed here.
                _scanResults = HostNetworksInRange.ToList().Select(x => new ScanResult { Ssid = x, Bssid = "02:00:00:00:00:00", Level = -50, Frequency = 2437, Timestamp = now }).ToList();
            }

            return true;
        }

        public IList<ScanResult> ScanResults
        {
            get
            {
                lock (Lock)
                {
                    return _scanResults.ToList();
                }
            }
        }

        public IList<WifiConfiguration> ConfiguredNetworks
        {
            get
            {
                lock (Lock)
                {
                    return Configured.ToList();
                }
            }
        }

        /// <summary>
        /// Works at every SdkInt here. On Android 10 and later, Android returns -1 for ordinary
        /// apps.
        /// </summary>
        public int AddNetwork(WifiConfiguration config)
        {
            if (config?.Ssid == null)
            {
                return -1;
            }

            lock (Lock)
            {
                config.NetworkId = ++_nextNetworkId;
                Configured.Add(config);
                return config.NetworkId;
            }
        }

        public bool RemoveNetwork(int netId)
        {
            lock (Lock)
            {
                return Configured.RemoveAll(x => x.NetworkId == netId) > 0;
            }
        }

        /// <summary>
        /// Honoured at every SdkInt here. On Android 10 and later, Android returns false for
        /// ordinary apps.
        /// </summary>
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            lock (Lock)
            {
                if (Configured.All(x => x.NetworkId != netId))
                {
                    return false;
                }

                _selectedNetworkId = netId;
            }

            if (attemptConnect)
            {
                Reassociate();
            }

            return true;
        }

        public bool Disconnect()
        {
            HostDisconnect();
            return true;
        }

        /// <summary>Joins the selected configured network when WiFi is on and it is in range.</summary>
        public bool Reassociate()
        {
            string ssid;
            lock (Lock)
            {
                ssid = Configured.FirstOrDefault(x => x.NetworkId == _selectedNetworkId)?.Ssid?.Trim('"');
            }

            if (HostWifiEnabled && ssid != null && HostNetworksInRange.Contains(ssid) && ssid != ConnectedSsid)
            {
                HostConnect(ssid);
            }

            return HostWifiEnabled;
        }

        public bool Reconnect() => Reassociate();

        public WifiLock CreateWifiLock(WifiMode lockType, string tag) => new WifiLock(tag);

        public class WifiLock : Java.Lang.Object
        {
            internal WifiLock(string tag)
            {
                Tag = tag;
            }

            public string Tag { get; }

            public bool IsHeld { get; private set; }

            /// <summary>
            /// Only a flag here. Android's lock counts acquires by default, so one Release after
            /// two Acquires would still hold it there, and an extra Release throws.
            /// </summary>
            public void Acquire() => IsHeld = true;

            public void Release() => IsHeld = false;
        }
    }
}

namespace Android.Telephony
{
    public enum SimState
    {
        Unknown = 0,
        Absent = 1,
        PinRequired = 2,
        PukRequired = 3,
        NetworkLocked = 4,
        Ready = 5
    }

    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>The SIM of the phone the host plays (none by default).</summary>
        public static SimState HostSimState { get; set; } = SimState.Absent;

        public SimState SimState => HostSimState;
    }
}
