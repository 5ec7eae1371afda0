/*
 * Progress screen with no title or view model, shown during firmware updates.
 */
namespace FipMobile.UiNew.Pages
{
    class FirmwareUpdateInProgressView : RatioContentView
    {
        public FirmwareUpdateInProgressView() : base(new ProgressView(), 1, null, null)
        {}
    }
}
