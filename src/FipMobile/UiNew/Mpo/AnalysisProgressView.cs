/*
 * Keeps a translucent dark frame showing a progress title, a bold fiber index and a spinner in
 * step with an AnalysisProgressViewModel. The constructor builds the layout, copies visibility and
 * both texts once without animation, then subscribes to PropertyChanged. Each reported change is
 * posted to the main thread. Text changes pass through UpdateLabelText, which slides a label out,
 * swaps its text through a callback and slides it back. Panning on the frame ghosts it through
 * GhostFrame.
 */
using System;
using System.Threading.Tasks;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
	public class AnalysisProgressView : GhostFrame
	{
		private readonly AnalysisProgressViewModel _viewModel;
		private readonly Label _titleLabel;
		private readonly Label _indexLabel;

		public AnalysisProgressView(AnalysisProgressViewModel viewModel)
		{
			_viewModel = viewModel;
			// The index is shown in its own label, and this flag is set on the view model before
			// ProgressText is first read.
			_viewModel.DoNotIncludeFiberNumberIntoProgressText = true;

			_titleLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,		
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.White
			};
			_indexLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White,
				LineBreakMode = LineBreakMode.NoWrap
			};

			var activityIndicator = new ActivityIndicator
			{
				Color = Color.White,
				IsRunning = true,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(-5.0, 5.0)
			};

			var descriptionGrid = new Grid
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Start
			};
			descriptionGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
			descriptionGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
			descriptionGrid.Children.Add(_titleLabel, 0, 0);
			descriptionGrid.Children.Add(_indexLabel, 1, 0);

			var content = new Grid
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			content.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
			content.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
			content.Children.Add(descriptionGrid, 0, 0);
			content.Children.Add(activityIndicator, 1, 0);
			
			Content = content;
			BackgroundColor = Color.FromRgba(35, 35, 35, 150);
			Padding = 10;
				
			IsVisible = viewModel.IsVisible;
			IsEnabled = viewModel.IsVisible;

			UpdateProgressTextLabel();
			UpdateInAnalysisFiberIndexLabel();
			
			_viewModel.PropertyChanged += ViewModelOnPropertyChanged;
		}

		private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(_viewModel.IsVisible))
			{
				// The update is posted to the main thread, where views and animations are changed,
				// so the event itself may be raised on any thread.
				Device.BeginInvokeOnMainThread(async () => await UpdateVisibility(_viewModel.IsVisible));
			}
			else if (e.PropertyName == nameof(_viewModel.ProgressText))
			{
				Device.BeginInvokeOnMainThread(async () => await UpdateProgressText());
			}
			else if (e.PropertyName == nameof(_viewModel.InAnalysisFiberIndex))
			{
				Device.BeginInvokeOnMainThread(async () => await UpdateInAnalysisFiberIndex());
			}
		}

		internal async Task UpdateVisibility(bool isVisible)
		{
			try
			{
				// Visibility and enablement switch at once and the 1000 ms fade follows.
				// Exceptions are logged, not rethrown.
				IsVisible = IsEnabled = isVisible;
				await this.FadeTo(isVisible ? 1 : 0, 1000);
			}
			catch (Exception exception)
			{
				Log.LogException(this, exception);
			}
		}

		private async Task UpdateProgressText()
		{
			await UpdateLabelText(_titleLabel, UpdateProgressTextLabel);
		}

		private void UpdateProgressTextLabel()
		{
			_titleLabel.Text = _viewModel.ProgressText;
		}

		private async Task UpdateInAnalysisFiberIndex()
		{
			// This is set before the animation so that an index of 0 hides the label even when
			// UpdateLabelText returns early. For example, 0 hides the label and 3 shows "3".
			_indexLabel.IsVisible = _viewModel.InAnalysisFiberIndex > 0;
			await UpdateLabelText(_indexLabel, UpdateInAnalysisFiberIndexLabel);
		}

		private void UpdateInAnalysisFiberIndexLabel()
		{
			_indexLabel.IsVisible = _viewModel.InAnalysisFiberIndex > 0;
			_indexLabel.Text = _viewModel.InAnalysisFiberIndex.ToString();
		}
		
		private async Task UpdateLabelText(Label label, Action updateAction)
		{
			try
			{
				// While the view model reports hidden, the method returns before updateAction, so
				// the label keeps its old text until a change arrives while the view is visible.
				if (!_viewModel.IsVisible) return;

				// The label fades to 0 while moving down by half the frame height less 10, which
				// is 20 for a 60-high frame. The text changes at the bottom, then the label fades
				// in while returning to 0.
				await Task.WhenAll(label.FadeTo(0), label.TranslateTo(0, Height / 2.0 - 10));

				updateAction();

				await Task.WhenAll(label.FadeTo(1), label.TranslateTo(0, 0));
			}
			catch (Exception exception)
			{
				Log.LogException(this, exception);
			}
		}
	}
}
