/*
 * Holds the latest focus readings, a level, a quality, a maximum and an autofocus flag, and bumps
 * a counter whenever any of them changes. Only the counter raises a notification, so views watch
 * UpdateCount and re-read the other four properties.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.LiveVideo
{
    public class FocusViewModel : BaseViewModel
    {
        public static string PropertyUpdateCount = "UpdateCount";

        private int _updateCount;

        public int FocusLevel { get; protected set; }
        public FocusLikeliness FocusQuality { get; protected set; }
        public int MaxFocusLevel { get; private set; }
        public bool AutoFocusInProgress { get; private set; }

        /// <summary>
        /// Serves as the single change signal for all the focus properties, none of which notify on
        /// their own.
        /// </summary>
        public int UpdateCount
        {
            get { return _updateCount; }
            protected set
            {
                ChangeProperty(PropertyUpdateCount, value, ref _updateCount);
            }
        }

        public void UpdateFocus(int focusLevel, FocusLikeliness focusQuality, int maxFocusLevel, bool autoFocusInProgress)
        {
            // Identical readings are a no-op, so repeated samples with no change do not redraw
            // anything.
            if (FocusLevel == focusLevel && FocusQuality == focusQuality && MaxFocusLevel == maxFocusLevel && AutoFocusInProgress == autoFocusInProgress)
                return;

            FocusLevel = focusLevel;
            FocusQuality = focusQuality;
            MaxFocusLevel = maxFocusLevel;
            AutoFocusInProgress = autoFocusInProgress;
            // Incremented only after all four values are stored, so a listener reacting to the
            // counter reads a consistent set.
            UpdateCount++;
        }

        public void UpdateFocus(int focusLevel, FocusLikeliness focusQuality)
        {
            // Resets the maximum to 0 and autofocus to false, which counts as a change if they
            // held other values.
            UpdateFocus(focusLevel, focusQuality, 0, false);
        }

        public void UpdateFocus(MpoFiber fiber)
        {
            UpdateFocus(fiber.FocusLevel, fiber.FocusQuality);
        }
    }
}
