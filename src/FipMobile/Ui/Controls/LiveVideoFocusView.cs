/*
 * A focus view that also reports the maximum focus level, refreshed before the base class updates
 * and signals.
 */
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace FipMobile.Ui.Controls
{
    internal class LiveVideoFocusView : FocusView
    {
        /// <summary>
        /// Kept here because the base class's field is private.
        /// </summary>
        private readonly FocusViewModel _viewModel;

        public LiveVideoFocusView(FocusViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        protected override void UpdateFocusValues()
        {
            // Set before calling the base, so MaxFocusLevel is already current when the base
            // increments UpdateCount. It stays 0 until the first update.
            MaxFocusLevel = _viewModel.MaxFocusLevel;
            
            base.UpdateFocusValues();
        }

        public int MaxFocusLevel { get; private set; }
    }
}
