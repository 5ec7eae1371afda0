/*
 * Draws four arrow images at the centres of the top, bottom, left and right edges of an
 * AbsoluteLayout and briefly flashes the enabled ones. All four share one icon, and ArrowImage
 * turns each to its edge once its width is known. The constructor enables every arrow. Setting
 * EnabledOrientations rebuilds the enabled list from the flag and flashes it at once.
 * QuicklyShowHint runs the flashes of the enabled arrows together and completes when all have
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
	public class DirectionHintView : AbsoluteLayout
	{
		private const string ArrowIconFileSource = "drawerUp.png";
		private const string EnabledOrientationsPropertyName = nameof(EnabledOrientationsProperty);
		
		public static readonly BindableProperty EnabledOrientationsProperty = 
			BindableProperty.Create(EnabledOrientationsPropertyName,
				typeof(TransitionOrientation),
				typeof(DirectionHintView), TransitionOrientation.None);

		public TransitionOrientation EnabledOrientations
		{
			get => (TransitionOrientation) GetValue(EnabledOrientationsProperty);
			set => SetValue(EnabledOrientationsProperty, value);
		}
		
		private readonly List<ArrowImage> _enabledArrows;
		private ArrowImage _topImage;
		private ArrowImage _bottomImage;
		private ArrowImage _leftImage;
		private ArrowImage _rightImage;
		/// <summary>
		/// The arrow box size is absolute: 53 by 21 on phones and 80 by 32 elsewhere. Its position
		/// is proportional, so (0.5, 0) is top centre and (1, 0.5) is right centre.
		/// </summary>
		private static double ArrowWidth = Device.Idiom == TargetIdiom.Phone ? 53 : 80;
		private static double ArrowHeight = Device.Idiom == TargetIdiom.Phone ? 21 : 32;

		public DirectionHintView()
		{						
			_topImage = new ArrowImage(TransitionOrientation.Top);			
			_bottomImage = new ArrowImage(TransitionOrientation.Bottom);
			_leftImage = new ArrowImage(TransitionOrientation.Left);
			_rightImage = new ArrowImage(TransitionOrientation.Right);
			
			Children.Add(_topImage, 
				new Rectangle(0.5, 00, ArrowWidth, ArrowHeight), AbsoluteLayoutFlags.PositionProportional);
			Children.Add(_bottomImage, 
				new Rectangle(0.5, 1, ArrowWidth, ArrowHeight), AbsoluteLayoutFlags.PositionProportional);
			Children.Add(_leftImage, 
				new Rectangle(0.0, 0.5, ArrowWidth, ArrowHeight), AbsoluteLayoutFlags.PositionProportional);
			Children.Add(_rightImage, 
				new Rectangle(1, 0.5, ArrowWidth, ArrowHeight), AbsoluteLayoutFlags.PositionProportional);

			_enabledArrows = new List<ArrowImage>();
			// Until EnabledOrientations is set, all four arrows flash even though the property
			// still reads None.
			SetEnabledArrows(TransitionOrientation.All);
		}

		public Task QuicklyShowHint()
		{
			var tasks = new Task[_enabledArrows.Count];
			for (var i = 0; i < tasks.Length; i++)
			{
				tasks[i] = _enabledArrows[i].QuicklyShowHint();
			}
			return Task.WhenAll(tasks);
		}

		/// <summary>
		/// The same list instance is cleared, refilled in the order top, bottom, right, left, and
		/// returned.
		/// </summary>
		private List<ArrowImage> SetEnabledArrows(TransitionOrientation orientationsFlag)
		{	
			_enabledArrows.Clear();
			
			if (orientationsFlag.Is(TransitionOrientation.Top))
			{
				_enabledArrows.Add(_topImage);
			}

			if (orientationsFlag.Is(TransitionOrientation.Bottom))
			{
				_enabledArrows.Add(_bottomImage);
			}
			
			if (orientationsFlag.Is(TransitionOrientation.Right))
			{
				_enabledArrows.Add(_rightImage);
			}
			
			if (orientationsFlag.Is(TransitionOrientation.Left))
			{
				_enabledArrows.Add(_leftImage);
			}

			return _enabledArrows;		
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			
			if (propertyName != EnabledOrientationsPropertyName) return;
			SetEnabledArrows(EnabledOrientations);
			// The flash is not awaited, so it keeps running after the property set returns.
			QuicklyShowHint();
		}


		private class ArrowImage : Image
		{
			private TransitionOrientation _orientation;
			
			public ArrowImage(TransitionOrientation orientation)
			{
				_orientation = orientation;
				
				Source = ImageSource.FromFile(ArrowIconFileSource);
				Margin = new Thickness(5);
				Opacity = 0;
			}

			protected override void OnPropertyChanged(string propertyName = null)
			{
				base.OnPropertyChanged(propertyName);
				
				// This is reapplied on each width change because the sideways shift depends on
				// Width, which is unknown before layout.
				if (propertyName != WidthProperty.PropertyName) return;
				SetOrientation(_orientation);
			}

			/// <summary>
			/// Top keeps rotation 0, bottom turns 180, right 90 and left -90 degrees. Left and
			/// right also move a third of their width outward, for example 53 / 3 ≈ 17.7 on a
			/// phone.
			/// </summary>
			private void SetOrientation(TransitionOrientation orientation)
			{
				switch (orientation)
				{
					case TransitionOrientation.Bottom:
						Rotation = 180;
						break;
					case TransitionOrientation.Right:
						Rotation = 90;
						TranslationX = Width / 3;
						break;
					case TransitionOrientation.Left:
						Rotation = -90;
						TranslationX = -Width / 3;
						break;
				}
			}

			/// <summary>
			/// The flash takes about 1.5 s: fade to 0.7 opacity in 200 ms, hold for 800 ms, then
			/// fade out over 500 ms.
			/// </summary>
			public async Task QuicklyShowHint()
			{								
				await this.FadeTo(.7, 200);
				await Task.Delay(800);
				await this.FadeTo(0, 500);
			}
		}
	}
}
