/*
 * Parks the view just outside its own bounds on the side given by its orientation. From there it
 * can follow a central image's translation. The hidden point is recomputed on a real size
 * allocation, after which the view jumps there in 1 ms, and when a property named "Source"
 * changes. All moves go through one helper that logs a thrown exception and returns a completed
 * task.
 */
using System;
using System.Threading.Tasks;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
	public class TransitionContentView : ContentView
	{
		private readonly TransitionOrientation Type;
		public const int TransitionImagePositionOffset = 5;

		public Point HiddenPosition { get; private set; }

		public TransitionContentView(TransitionOrientation type)
		{
			Type = type;
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

            if (propertyName == "Source")
			{
				HiddenPosition = CreateHiddenPositionPoint();
			}

		}

		protected override async void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Zero or negative sizes, seen before layout, are ignored so the hidden point is not
			// computed from an empty size.
			if (width > 0 && height > 0)
			{
				HiddenPosition = CreateHiddenPositionPoint();
				await TranslateToHiddenPosition(1);
			}
		}

		/// <summary>
		/// The central image's offset is added to the hidden point. For example, hidden (-305, 0)
		/// plus central (40, 0) targets (-265, 0), keeping the same gap between the two views.
		/// </summary>
		public Task FollowCentralImageTranslation(Point centralImageTranslationPoint, uint animationTime = 1)
		{
			var hiddenPosition = HiddenPosition;
			hiddenPosition.X += centralImageTranslationPoint.X;
			hiddenPosition.Y += centralImageTranslationPoint.Y;
			
			return MyTranslateTo(hiddenPosition.X, hiddenPosition.Y, animationTime);
		}

		public Task TranslateToHiddenPosition(uint animationTime = 1)
		{
			return MyTranslateTo(HiddenPosition.X, HiddenPosition.Y, animationTime);
		}

		private Task MyTranslateTo(double hiddenPositionX, double hiddenPositionY, uint animationTime)
		{
			try
			{
				return this.TranslateTo(hiddenPositionX, hiddenPositionY, animationTime);
			}
			catch (Exception e)
			{
				Log.LogException(this, e);
				return Task.CompletedTask;
			}
		}

		private Point CreateHiddenPositionPoint()
		{
			// Example: Right with width 300 gives factor -1 on axis X, so (-305, 0). Left gives
			// (305, 0). Top with height 200 gives (0, 205). The 5-unit offset leaves a gap beyond
			// the edge.
			var positiveFactor = Type.IsDirectionPositive() ? -1 : 1;
	    
			var hiddenPositionX = Type.AssociatedDirectionLock() == DirectionLock.X ? (Width + TransitionImagePositionOffset) * positiveFactor : 0;
			var hiddenPositionY = Type.AssociatedDirectionLock() == DirectionLock.Y ? (Height + TransitionImagePositionOffset) * positiveFactor : 0;

			return new Point(hiddenPositionX, hiddenPositionY);
		}
	}
}
