/*
 * Lays out the MPO probe view by giving the base ProbeView a custom image width constraint and
 * placing a capture process bar directly under its Content.
 */
using System;
using FipMobile.ViewExtension;
using FipMobile.UiNew.LiveVideo;
using FipMobile.UiNew.Pages;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    internal class MpoProbeView : ProbeView
    {
        private const int CaptureProcessViewHeight = 55;
        private const int CaptureProcessTopMargin = 5;

        public MpoProbeView(ViewFactory viewFactory, MpoFiberLiveVideoView liveVideoView, ProbeViewModel viewModel, CaptureProcessView captureProcessView)
            : base(viewFactory, liveVideoView, viewModel, 1.33, MyImageWidthConstraint)
        {
            // The bar starts at x 0, sits 5 units below Content, is 55 units tall and as wide as
            // Content plus 25 (5 + 20).
            Func<RelativeLayout, View, double> captureProcessTopMargin = (parent, view) =>
            {
                return view.Y + view.Height + CaptureProcessTopMargin;
            };

            Func<RelativeLayout, View, double> captureProcessWidth = (parent, view) =>
            {
                var bottomMargin = CaptureProcessTopMargin + 20;
                return view.Width + bottomMargin;
            };

            Children.Add(captureProcessView,
                Constraint.Constant(0),
                Constraint.RelativeToView(Content, captureProcessTopMargin),
                Constraint.RelativeToView(Content, captureProcessWidth),
                Constraint.Constant(CaptureProcessViewHeight));
        }

        // Add only for probe image, we need img-button-probe to follow the live video-image
        private static double MyImageWidthConstraint(RelativeLayout parent)
        {
            // Yields -1 for any parent that is not an MpoProbeView; otherwise the default image
            // width, reduced by 85 when not in portrait mode.
            if (!(parent is MpoProbeView relativeLayout))
            {
                return -1;
            }

            var original = relativeLayout.DefaultImageWidthConstraint(parent);
            return original - (parent.IsPortraitMode() ? 0 : 85);
        }

        /// <summary>
        /// Passes the initial size request through unchanged.
        /// </summary>
        protected override SizeRequest SizeRequestFix(SizeRequest initialRequest)
        {
            return initialRequest;
        }
    }
}
