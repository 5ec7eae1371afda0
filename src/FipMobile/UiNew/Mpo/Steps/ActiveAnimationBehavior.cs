/*
 * Pulses a StepView's background colour while its step is active. On attach, and whenever the step
 * status property changes, it reads View.IsActive and starts or stops a loop. The loop fades
 * through the original background, a high colour and a low colour, 400 ms per leg. The
 * CancellationTokenSource field marks whether a loop is running. Cancelling it lets the current
 * leg finish, then the original background is restored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FipMobile.ViewExtension;
using FipMobile.ViewExtension.Behavior;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo.Steps
{
	class ActiveAnimationBehavior : VisualBehavior<StepView>
	{
			const uint _animationLength = 400;

			static Color ActiveHighColor = Color.FromRgb(21, 159, 194);
			static Color ActiveLowColor = Color.FromRgba(133, 155, 170, 160);

			CancellationTokenSource _animationCancelSource;
			Color _startBackgroundColor;

			protected override void OnAttachedTo(StepView bindable)
			{
				// Captured once on attach; it is both the first colour of the cycle and the colour
				// restored when the loop ends.
				_startBackgroundColor = bindable.BackgroundColor;
				
				base.OnAttachedTo(bindable);

				EnableActiveAnimation(View.IsActive);
			}

			protected override void OnPropertyChanged(string propertyName = null)
			{
				base.OnPropertyChanged(propertyName);

				if (propertyName == StepView.StepStatusProperty.PropertyName)
				{
					EnableActiveAnimation(View.IsActive);
				}
			}

			private void EnableActiveAnimation(bool enabled)
			{
				// Keyed on whether a token source exists, so repeated calls with the same flag do
				// nothing: start only when idle, stop only when running.
				if (_animationCancelSource == null && enabled)
					StartAnimation();
				else if (_animationCancelSource != null && !enabled)
					StopAnimation();
			}

			private void StartAnimation()
			{
				_animationCancelSource = new CancellationTokenSource();
				// Scheduled on the caller's synchronization context, so every colour callback runs
				// on that same thread.
				Task.Factory.StartNew(
					async () => { await AnimationLoop(); },
					_animationCancelSource.Token,
					TaskCreationOptions.None,
					TaskScheduler.FromCurrentSynchronizationContext());
			}

			private void StopAnimation()
			{
				_animationCancelSource.Cancel();
				_animationCancelSource = null;
			}

			private async Task AnimationLoop()
			{
				// Read once into a local, because StopAnimation sets the field to null; the local
				// token still sees the cancellation.
				var token = _animationCancelSource.Token;
				
				var colors = new[] {_startBackgroundColor, ActiveHighColor, ActiveLowColor};
				var colorIndex = 0;

				while (!token.IsCancellationRequested)
				{
					// With three colours the index runs 0→1, 1→2, 2→0, giving start → high → low →
					// start.
					var nextColor = (colorIndex + 1) % colors.Length;

					await PerformAnimation(colors[colorIndex], colors[nextColor], _animationLength);
					
					colorIndex = nextColor;
				}

				View.BackgroundColor = _startBackgroundColor;
			}

			private async Task PerformAnimation(Color fromColor, Color toColor, uint length = 400)
			{
				try
				{
					Action<Color> callBackAnimation = color => { View.BackgroundColor = color; };

					await View.ColorTo(fromColor, toColor, callBackAnimation, length);
				}
				catch (Exception e)
				{
					// A failed fade is logged and ends the loop by cancelling its token.
					Log.LogException(this, e);
					
					StopAnimation();
				}
			}
	}
}
