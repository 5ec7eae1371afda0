// Stand-in for Xamarin.Essentials (Launcher, DeviceDisplay, Connectivity), written from the program's callers. The screen and the phone's network are the host's;
// the addresses opened go to another app as VIEW intents (Android.App.Application.OutsideIntents).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>Opens addresses in another app: a VIEW intent of the address, started from the application's context.</summary>
    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(Uri uri)
        {
            // Any non-null address gives true, without asking whether an installed app can handle
            // it; on Android, Xamarin.Essentials asks the package manager for a matching activity.
            return Task.FromResult(uri != null);
        }

        public static Task OpenAsync(string uri)
        {
            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString));
            Android.App.Application.Context.StartActivity(intent.AddFlags(Android.Content.ActivityFlags.NewTask));
            return Task.CompletedTask;
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo)
        {
            DisplayInfo = displayInfo;
        }

        public DisplayInfo DisplayInfo { get; }
    }

    /// <summary>The screen: a phone of 1080 x 1920 pixels at density 2.625 unless the host sets another.</summary>
    public static class DeviceDisplay
    {
        private static DisplayInfo _mainDisplayInfo = new DisplayInfo(1080, 1920, 2.625);

        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        public static bool KeepScreenOn { get; set; }

        public static DisplayInfo MainDisplayInfo
        {
            get { return _mainDisplayInfo; }
            set
            {
                _mainDisplayInfo = value;
                MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(value));
            }
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    /// <summary>The phone's network state; the host changes it with SetNetwork, which raises ConnectivityChanged.</summary>
    public static class Connectivity
    {
        /// <summary>
        /// The network starts as Local over WiFi and changes only through SetNetwork;
        /// Xamarin.Essentials reads the state from the platform instead.
        /// </summary>
        private static NetworkAccess _networkAccess = NetworkAccess.Local;
        private static IEnumerable<ConnectionProfile> _profiles = new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess
        {
            get { return _networkAccess; }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get { return _profiles; }
        }

        public static void SetNetwork(NetworkAccess access, params ConnectionProfile[] profiles)
        {
            _networkAccess = access;
            _profiles = profiles;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, profiles));
        }
    }
}
