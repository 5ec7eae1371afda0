/*
 * Vertical layout showing a bold description above a running activity indicator, optionally
 * followed by a cancel button, with a simple Activated flag for the IActivableView contract. With
 * an empty description and neither option, no children are created.
 */
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class ProgressView : StackLayout, IActivableView
    {
        /// <summary>
        /// Null unless the view was built with addCancel true.
        /// </summary>
        protected ThreadSafeButton CancelButton { get; private set; }
        /// <summary>
        /// Null when the constructor returns early.
        /// </summary>
        protected Label ProgressLabel { get; private set; }

        public ProgressView() : this("", false, false)
        {
        }

        public ProgressView(string description) :
            this(description, false, true)
        {
        }

        public ProgressView(string description, bool addCancel, bool addProgress)
        {
            Orientation = StackOrientation.Vertical;

            // addProgress is only consulted here; once past this check the activity indicator is
            // always added.
            if (!addProgress && !addCancel && string.IsNullOrEmpty(description))
            {
                return;
            }

            ProgressLabel = new Label
            {
                Text = description,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var progressView = new ActivityIndicator
            {
                IsRunning = true
            };

            if (addCancel)
            {
                // With a cancel button the indicator keeps its natural place and the button takes
                // the expanding space below it.
                progressView.VerticalOptions = LayoutOptions.Start;
                CancelButton = new ThreadSafeButton
                {
                    Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.Cancel,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Children.Add(ProgressLabel);
                Children.Add(progressView);
                Children.Add(CancelButton);
            }
            else
            {
                progressView.VerticalOptions = LayoutOptions.StartAndExpand;
                Children.Add(ProgressLabel);
                Children.Add(progressView);
            }
        }

        public bool Activated { get; private set; }
        public virtual void Activate()
        {
            Activated = true;
        }

        public virtual void Deactivate()
        {
            Activated = false;
        }
    }
}
