/*
 * Holds at most one high-performance Wi-Fi lock. LockWiFi acquires it unless one is already held
 * or the Wi-Fi service is unavailable, and UnlockWiFi or Dispose releases it, so repeated calls on
 * either side do nothing.
 */
using System;
using Android.Content;
using Android.Net.Wifi;
using FipMobile.Utilities;
using Ralsanex.Mvvm;

namespace FipMobile.Droid.Utilities {
	class AndroidFirmwareProvider :IDisposable {
		private WifiManager.WifiLock _wiFiLock;
		public void LockWiFi () {
			if (_wiFiLock != null) {
				return;
			}

			var manager = (WifiManager)RunningDevice.Current.GetAppContext<Context> ().GetSystemService (Context.WifiService);
			if (manager == null) {
				return;
			}

			_wiFiLock = manager.CreateWifiLock (WifiMode.FullHighPerf, "CMax2 Mobile WiFiLock");
			_wiFiLock.Acquire ();
		}

		public void UnlockWiFi () {
			Dispose ();
		}

		public void Dispose () {
			if (_wiFiLock == null) {
				return;
			}

			_wiFiLock.Release ();
			_wiFiLock = null;
		}
	}
}
