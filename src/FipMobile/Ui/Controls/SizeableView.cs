/*
 * An absolute layout whose measurement can be handed to a delegate supplied after construction.
 */
using System;
using FipMobile.Ui.Utilities;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls
{
    public class SizeableView : AbsoluteLayout, ISizeableView
    {
        private Func<double, double, SizeRequest> _onSizeRequest;

        /// <summary>
        /// Replaces any earlier delegate; the new one takes effect on the next measure pass.
        /// </summary>
        public void Initialize(Func<double, double, SizeRequest> onSizeRequest)
        {
            _onSizeRequest = onSizeRequest;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Without a delegate, the view measures like a plain AbsoluteLayout.
            if (_onSizeRequest == null)
                return base.OnMeasure(widthConstraint, heightConstraint);

            return _onSizeRequest(widthConstraint, heightConstraint);
        }
    }
}
