/*
 * Polls for probes on each loop pass. Each pass rebuilds FipList from USB and optical-chuck probes
 * first and WiFi probes after, skipping serial numbers already listed. Every full pass raises
 * UpdateCount so listeners can refresh. While AutoConnectActivator allows it, the first probe that
 * FipsListInfo marks for auto-connect becomes the selected probe. Without
 * ContinueLoopAfterConnection that ends the loop and OnExitLoop publishes the probe through
 * AutoConnect; with it, the loop keeps running and publishes the probe at the end of the pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.Models.UserMessages;

namespace Ralsanex.Fip.ViewModels.ViewModels.Connection
{
    public class DetectionThreadLoop : ThreadLoop
    {
        private const FipFilter _otherFipsFilters = FipFilter.WiFi;

        private FipDescriptor _selectedFip;
        private int _updateCount;
        private FipDescriptor _autoConnectFip;
        private readonly FipsListInfo _fipsListInfo;
        private readonly AutoConnectActivator _autoConnectActivator;
        /// <summary>
        /// False until the first WiFi query of a run, so only that query adds FullScan. OnExitLoop
        /// resets it, so the next run scans fully again.
        /// </summary>
        private bool _scanInitialized = false;

        public static string PropertyUpdateCount = "UpdateCount";
        public static string PropertyAutoConnect = "AutoConnect";

        public DetectionThreadLoop(FipsListInfo fipsListInfo, AutoConnectActivator autoConnectActivator):base(1000)
        {
            _fipsListInfo = fipsListInfo;
            _autoConnectActivator = autoConnectActivator;
            FipList = new List<FipDescriptor>();
        }

        public IList<FipDescriptor> FipList { get; private set; }

        public FipDescriptor AutoConnect
        {
            get { return _autoConnectFip; }
            set { ChangeProperty(PropertyAutoConnect, value, ref _autoConnectFip); }
        }

        public bool ContinueLoopAfterConnection { get; set; }

        public int UpdateCount
        {
            get { return _updateCount; }
            private set { ChangeProperty(PropertyUpdateCount, value, ref _updateCount); }
        }

        protected override void OnLockedLoop(ref bool continueLoop)
        {
            base.OnLockedLoop(ref continueLoop);

            bool fipFound = false;
            FipList.Clear();
            // In stopping mode the selection is forgotten on every pass. In continuing mode a
            // selected probe persists, and no other probe is auto-selected.
            if (!ContinueLoopAfterConnection)
            {
                _selectedFip = null;
            }

            var usbFips = CmaxApi.Current.Fip.GetFips(FipFilter.USB | FipFilter.Opticalchuck);
            foreach (var usbFip in usbFips)
            {
                if (_selectedFip == null)
                {
                    // In stopping mode, finding the auto-connect probe returns before UpdateCount
                    // changes, so the partial list of that pass is never announced.
                    if (_fipsListInfo.IsAutoConnectFip(usbFip) && _autoConnectActivator.CanAutoConnect)
                    {
                        _selectedFip = usbFip;
                        if (ContinueLoopAfterConnection)
                        {
                            continueLoop = true;
                            fipFound = true;
                        }
                        else
                        {
                            continueLoop = false;
                            return;
                        }
                    }
                }
                if (FipList.Count(f => f.SerialNumber == usbFip.SerialNumber) == 0)
                {
                    FipList.Add(usbFip);
                }
            }

            FipFilter filters = _otherFipsFilters;
            if (!_scanInitialized)
            {
                filters |= FipFilter.FullScan;
                _scanInitialized = true;
            }
            
            var wiFiFips = CmaxApi.Current.Fip.GetFips(filters);
            _fipsListInfo.FilterIrresponsiveFips(wiFiFips);
            foreach (var wiFiFip in wiFiFips)
            {
                // The same auto-connect selection as for USB probes. A probe already selected
                // among USB probes takes priority over any WiFi probe.
                if ((_selectedFip == null && _autoConnectActivator.CanAutoConnect) & _fipsListInfo.IsAutoConnectFip(wiFiFip))
                {
                    _selectedFip = wiFiFip;
                    if (ContinueLoopAfterConnection)
                    {
                        continueLoop = true;
                        fipFound = true;
                    }
                    else
                    {
                        continueLoop = false;
                        return;
                    }

                }
                if (FipList.Count(f => f.SerialNumber == wiFiFip.SerialNumber) == 0)
                {
                    FipList.Add(wiFiFip);
                }
            }

            // Each completed pass raises UpdateCount, which DisconnectedViewModel uses to refresh
            // its list.
            UpdateCount++;

            // fipFound is only set in continuing mode, so AutoConnect is published here only when
            // the loop keeps running.
            if (fipFound && _autoConnectActivator.CanAutoConnect)
            {
                AutoConnect = _selectedFip;
            }
        }

        /// <summary>
        /// Resets the full-scan flag and, when auto-connect is allowed, publishes the selected
        /// probe, which may be null. In stopping mode this is how the found probe reaches
        /// AutoConnect.
        /// </summary>
        protected override void OnExitLoop()
        {
            _scanInitialized = false;
            base.OnExitLoop();

            if (_autoConnectActivator.CanAutoConnect)
            {
                AutoConnect = _selectedFip;
            }
        }
    }
}
