using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using FipMobile.Ui;

namespace FipMobile.Droid.Ui.Renderers
{
    /// <summary>
    /// Android implementation of the stack layout.
    /// </summary>
    class CustomStackLayoutRenderer : VisualElementRenderer<CustomStackLayout>
    {
        // Name of the background resource in the Android project.
        const string BackgroundResourceName = "background";
        // Type of the background resource in the Android project.
        const string BackgroundResourceDefType = "drawable";

        // Used as a guard variable to avoid the same item being drawn twice.
        bool _isDrawn = false;

        public CustomStackLayoutRenderer(Context context) : base(context)
        {
            //This was required to get BackgroundResourceName to show. Else it wouldn't load the background. All other forms have it natively.
            this.SetWillNotDraw(false);
            // The background is attached in the constructor, after drawing is enabled, so it is in
            // place before the first draw pass.
            SetBackground();
        }

        /// <summary>
        /// Sets the background for the StackLayout on Android.
        /// </summary>
        void SetBackground()
        {
            // GetIdentifier returns 0 when the package has no drawable of this name, and
            // SetBackgroundResource(0) then leaves the view without a background.
            var backgroundResourceid = this.Context.Resources.GetIdentifier(BackgroundResourceName, BackgroundResourceDefType, this.Context.PackageName);
            this.SetBackgroundResource(backgroundResourceid);
        }

        /// <summary>
        /// OnDraw is called before dispatch draw, so when it get set the system will
        /// still not determine it is unhandled, this guard is required because that
        /// activates the alpha blend.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            // Records that the framework called OnDraw in this frame. DispatchDraw reads the flag
            // and then clears it.
            _isDrawn = true;

            base.OnDraw(canvas);
        }

        /// <summary>
        /// Dispatch draw normally would be the method to call the draw to start the processing
        /// and ultimately back-call into OnDraw. It is _not_ used to draw background etc.
        /// </summary>
        /// <param name="canvas"></param>
        protected override void DispatchDraw(Canvas canvas)
        {
            // The background is painted here only when OnDraw was skipped, so it is not drawn
            // twice in one frame.
            if (!_isDrawn)
            {
                DrawBackground(canvas);
            }

            base.DispatchDraw(canvas);

            // When OnDraw was skipped, another draw pass is requested.
            if (!_isDrawn)
                this.Invalidate();

            // The flag is cleared so the next frame again starts as not drawn.
            _isDrawn = false;
        }

        /// <summary>
        /// Draws the native background drawable of the StackLayout if there is one.
        /// </summary>
        void DrawBackground(Canvas canvas)
        {
            //we should always have a native background by default, unless the user specifically set a color transparently.
            if (this.Background != null)
            {
                this.Background.Draw(canvas);
            }
        }
    }
}
