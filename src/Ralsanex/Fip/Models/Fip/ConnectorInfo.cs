/*
 * Remembers the connector of the previous test configuration between calls to SetTestConfig.
 * ResetAutoFocus is true on the first call and whenever the connector changes. When moving from
 * one multi-fiber configuration to another, it keeps the auto-capture setting, and the
 * magnification too unless the previous connector was three-capture. ResetSavedValues clears those
 * saved values.
 */
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.Fip
{
    public class ConnectorInfo
    {
        private ConnectorType? _previousConnector;
        public Magnification? SavedMagnification { get; private set; }
        public bool? SavedAutoCapture { get; private set; }
        public bool ResetAutoFocus { get; private set; }

        public void SetTestConfig(ITestConfig testConfig, FipControls controls)
        {
            var currentConnector = testConfig.Connector;
            ResetAutoFocus = !_previousConnector.HasValue || _previousConnector.Value != currentConnector;

            // The old value is copied before the field is overwritten, so the checks below use the
            // previous connector.
            var previousConnector = _previousConnector;
            _previousConnector = currentConnector;

            // Switching to a single-fiber test saves nothing, and values saved earlier are kept.
            if (currentConnector.IsSf())
            {
                return;
            }

            if (!previousConnector.HasValue)
            {
                return;
            }

            if (previousConnector.Value.IsSf())
            {
                return; // Nothing to save from an SF test.
            }

            SavedAutoCapture = controls.AutoCapture;
            if (!previousConnector.Value.IsThreeCapture())
            {
                SavedMagnification = controls.Magnification;
            }
        }

        public void ResetSavedValues()
        {
            SavedMagnification = null;
            SavedAutoCapture = null;
        }
    }
}
