/*
 * A Frame that fades to 0.3 opacity over 400 ms while a pan on it is in progress, and back to full
 * opacity when the pan completes or is cancelled. A one-slot semaphore is taken in ApplyGhosting
 * and released only in StopGhosting, with _isGhosting marking which half has run. A new ghosting
 * therefore waits until the previous one is undone.
 */
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    public class GhostFrame : Frame
    {
        private const double GhostFadeOpacity = 0.3;
        private const int GhostFadeAnimationTime = 400;

        private SemaphoreSlim _animationSemaphore;
        private bool _isGhosting;

        public GhostFrame()
        {
            _animationSemaphore = new SemaphoreSlim(1, 1);
            
            var gestureRecognizer = new PanGestureRecognizer();
            gestureRecognizer.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(gestureRecognizer);
        }

        private async void OnPanUpdated(object sender, PanUpdatedEventArgs args)
        {
            switch (args.StatusType)
            {
                case GestureStatus.Started:
                    // A disabled frame ignores pan starts, but an ending pan still restores an
                    // existing ghost.
                    if (!IsEnabled) break;
                    await ApplyGhosting();
                    break;
                case GestureStatus.Canceled:
                case GestureStatus.Completed:
                    await StopGhosting();
                    break;
            }
        }

        private async Task<bool> ApplyGhosting()
        {
            if (_isGhosting) return false;
            await _animationSemaphore.WaitAsync();
            _isGhosting = true;
            await this.FadeTo(GhostFadeOpacity, GhostFadeAnimationTime);
            return true;
        }

        private async Task StopGhosting()
        {
            if (!_isGhosting) return;
            await this.FadeTo(1, GhostFadeAnimationTime);
            _isGhosting = false;
            _animationSemaphore.Release();
        }
    }
}
