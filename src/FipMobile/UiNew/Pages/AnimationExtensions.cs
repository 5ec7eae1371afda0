/*
 * Fade-in and fade-out helpers for visual elements. Each element gets a one-slot semaphore in a
 * static dictionary, so a new fade on that element waits until the previous one releases it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
	static class AnimationExtensions
	{
		public static Task ChangeVisibility(this VisualElement element, bool isVisible)
		{
			if (isVisible)
            {
                return SetVisible(element);
            }

			return SetInvisible(element);
		}
		
		private static readonly Dictionary<VisualElement, SemaphoreSlim> _animationSemaphores = new Dictionary<VisualElement, SemaphoreSlim>();

		public static async Task SetVisible(this VisualElement element)
		{
			await Wait(element);
			
			element.IsVisible = true;
			// Opacity is snapped to 0 in 1 ms before the 250 ms fade, so the element always fades
			// in from fully transparent.
			await element.FadeTo(0, 1);
			await element.FadeTo(1, 250);
			Release(element);
		}

		public static async Task SetInvisible(this VisualElement element)
		{
			await Wait(element);
			
			await element.FadeTo(0, 400);
			// Hidden only after the 400 ms fade completes, so the fade stays visible.
			element.IsVisible = false;

			Release(element);
		}

		private static async Task Wait(VisualElement element)
		{
			// The semaphore is created on an element's first fade and reused for later ones.
			if (!_animationSemaphores.TryGetValue(element, out var animationSemaphore))
			{
				animationSemaphore = new SemaphoreSlim(1,1);
				_animationSemaphores[element] = animationSemaphore;
			}
			
			await animationSemaphore.WaitAsync();	
		}

		private static void Release(VisualElement element)
		{
			_animationSemaphores[element].Release();
		}
	}
}
