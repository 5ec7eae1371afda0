/*
 * Shows a measurement result in a modal page. Its scrollable view builds portrait and landscape
 * result views on background tasks at construction, and again when the view model's selected index
 * changes. On each size allocation it waits for the task that matches the orientation. It then
 * wraps the result with the optional connector, inspection, continuity and polarity sections and a
 * test configuration footer. Every other section view is created once in the constructor, and the
 * same instances are placed into each new layout.
 */
using Xamarin.Forms;
using FipApp.Commands;
using FipMobile.Ui;
using FipMobile.Ui.TestConfiguration;
using FipMobile.Ui.Utilities;
using FipMobile.Ui.Views;
using FipMobile.Ui.Views.Result;
using FipMobile.UiNew;
using FipMobile.UiNew.Mpo;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Ralsanex.Mvvm;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Ralsanex.Fip.Models.Analytics;

namespace FipMobile.Ui.Pages
{
	class ResultPage : ModalPage
	{
        
		private readonly MyResultView _view;

		public ResultPage(CloseModalPageCommand command, ResultViewModel viewModel, SelectableMpoConnectorViewModel connectorViewModel)
			: this(command, new MyResultView(viewModel, connectorViewModel))
		{		 

		}

		private ResultPage(CloseModalPageCommand command, MyResultView view) : base(command, Ralsanex.Fip.Resources.Properties.Fip.Resources.MeasurementResultTitle, view)
		{
			_view = view;
		}

		private class MyResultView : ScrollView
		{
			/// <summary>
			/// Guards OnSizeAllocated against reentry. Assigning Content and calling the base
			/// layout can trigger another size allocation, which would rebuild the content again.
			/// </summary>
			private bool _updating;
			private ResultView _viewLandscape;
			private ResultView _viewPortrait;
			private readonly SelectableMpoConnectorView _mpoConnector;
			private readonly View _testConfigView;
			private readonly View _polarityAnalysisView;
			private readonly View _continuityAnalysisView;
			private readonly ResultViewModel _viewModel;
			/// <summary>
			/// These tasks are pending creations of the result views. Each is set to null once
			/// awaited, so later layouts don't wait again until CreateResultView starts new ones.
			/// </summary>
			private Task _landscapeTask;
			private Task _portraitTask;

			public MyResultView(ResultViewModel viewModel, SelectableMpoConnectorViewModel connectorViewModel)
			{
				viewModel.PropertyChanged += ViewModel_PropertyChanged;
				_testConfigView = CreateTestConfigView(viewModel);
				// Optional sections are created only when the view model shows them at
				// construction. The rest stay null.
				_polarityAnalysisView = viewModel.DisplayPolarity ? CreatePolarityView(viewModel) : null;
                _mpoConnector = viewModel.DisplayConnector() ? CreateMpoSelectorView(connectorViewModel) : null;
				_continuityAnalysisView = viewModel.DisplayContinuity ? CreateContinuityView(viewModel) : null;
                _viewModel = viewModel;
                // Starts building both orientations now so they are likely ready by the first size
                // allocation.
                CreateResultView();
			}

			private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// Only a change of the selected index triggers a rebuild. New result views are
				// started, and InvalidateLayout asks for a new size allocation, which waits for
				// them and replaces Content.
				if (e.PropertyName == ResultViewModel.PropertySelectedIndex) {
					CreateResultView();
					InvalidateLayout();
				}
			}

			private void CreateResultView() {
                // LongRunning on the default scheduler asks for a dedicated thread, so each
                // ResultView constructor runs off the calling thread. Each task writes only its
                // own field.
                _portraitTask = Task.Factory.StartNew(() =>
				                                              {										                      	
										                        _viewPortrait = new ResultView(_viewModel,false);										                        
                                                              },  CancellationToken.None,  TaskCreationOptions.LongRunning, TaskScheduler.Default);
                _landscapeTask = Task.Factory.StartNew(() =>
                                                               {													                      	
                                                                 _viewLandscape = new ResultView(_viewModel, true);
									                          }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);


			    Padding = 15.0;
			}

		    protected override void OnSizeAllocated(double width, double height)
			{
				if (_updating)
					return;

				_updating = true;
				// Portrait is chosen only when width is less than height. A 400 by 400 allocation
				// counts as landscape. The whole section layout is rebuilt on every allocation.
				Content = WithTestConfigFooter(width < height ? GetPortraitView() : GetLandscapeView());
				base.OnSizeAllocated(width, height);
				_updating = false;
			}

			private ResultView GetLandscapeView() {
                if (_landscapeTask != null) {
                    // Blocks the calling thread until the landscape view exists. After the first
                    // wait the task is cleared, and the stored view is returned directly.
                    _landscapeTask.Wait();
                    _landscapeTask = null;
                }                
			    return _viewLandscape;
			}

			private ResultView GetPortraitView()
			{
                if (_portraitTask != null) {
                    _portraitTask.Wait();
                    _portraitTask = null;
                }

                return _viewPortrait;
			}

			/// <summary>
			/// Stack order when inspection is displayed: the connector selector if one exists, the
			/// inspection heading, and then the result view. Continuity, polarity and the footer
			/// follow. When inspection is not displayed, the result view is not added at all.
			/// </summary>
			private View WithTestConfigFooter(View view)
			{
				var footer = CreateTestConfigFooter();
				var layout = new StackLayout
							 {
								 Spacing = 20.0
							 };
				if (_viewModel.DisplayInspection)
				{
					if (_mpoConnector != null)
						layout.Children.Add(_mpoConnector);
					var inspectionSection = CreateConnectorInspectionSection();
					layout.Children.Add(inspectionSection);
					layout.Children.Add(view);
				}

				if (_viewModel.DisplayContinuity)
				{
					var continuityAnalysisSection = CreateContinuityAnalysisSection();
					layout.Children.Add(continuityAnalysisSection);
				}

				if (_viewModel.DisplayPolarity)
				{
					var polarityAnalysisSection = CreatePolarityAnalysisSection();
					layout.Children.Add(polarityAnalysisSection);
				}
				layout.Children.Add(footer);
				return layout;
			}

			private View CreateTestConfigFooter()
			{
				var testConfigTitle = CreateTestConfigTitle();
				var separator = new Separator();
				var view = new StackLayout();
				view.Children.Add(testConfigTitle);
				view.Children.Add(separator);
				view.Children.Add(_testConfigView);
				return view;
			}

			/// <summary>
			/// This section holds only a heading and a separator. The caller adds the result view
			/// right after it.
			/// </summary>
			private static View CreateConnectorInspectionSection()
			{
				var title = CreateConnectorInspectionTitle();
				var separator = new Separator();
				var sectionView = new StackLayout();
				sectionView.Children.Add(title);
				sectionView.Children.Add(separator);
				return sectionView;
			}

			private View CreatePolarityAnalysisSection()
			{
				View title = CreatePolarityAnalsysisTitle();
				var separator = new Separator();
				var sectionView = new StackLayout();
				sectionView.Children.Add(title);
				sectionView.Children.Add(separator);
				sectionView.Children.Add(_polarityAnalysisView);
				return sectionView;
			}

			private View CreateContinuityAnalysisSection()
			{
				View title = CreateContinuityAnalysisTitle();
				var separator = new Separator();
				var sectionView = new StackLayout();
				sectionView.Children.Add(title);
				sectionView.Children.Add(separator);
				sectionView.Children.Add(_continuityAnalysisView);
				return sectionView;
			}

		    /// <summary>
		    /// The four title builders differ only in their resource text. Each makes a bold,
		    /// full-width label in the app's light blue.
		    /// </summary>
		    private static View CreateTestConfigTitle()
			{
				return new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.TestConfigurationTitle,
					TextColor = Styles.DORLEREXLightBlue,
					VerticalOptions = LayoutOptions.Start
				};
			}
			private static View CreateConnectorInspectionTitle()
			{
				return new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.ConnectorInspection,
					TextColor = Styles.DORLEREXLightBlue,
					VerticalOptions = LayoutOptions.Start
				};
			}

			private static View CreatePolarityAnalsysisTitle()
			{
				return new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.PolarityAnalysisTitle,
					TextColor = Styles.DORLEREXLightBlue,
					VerticalOptions = LayoutOptions.Start
				};
			}

			private static View CreateContinuityAnalysisTitle()
			{
				return new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.ContinuityAnalysisTitle,
					TextColor = Styles.DORLEREXLightBlue,
					VerticalOptions = LayoutOptions.Start
				};
			}

            private SelectableMpoConnectorView CreateMpoSelectorView(SelectableMpoConnectorViewModel viewModel)
			{
                return new SelectableMpoConnectorView(viewModel);
			}

			/// <summary>
			/// Wraps the view model's test configuration in a TestConfigViewModel2 and binds a
			/// result list item to it. The footer shows this item.
			/// </summary>
			private static View CreateTestConfigView(ResultViewModel viewModel)
			{

			    ITestConfig testConfig = viewModel.GetTestConfig();
                TestConfigViewModel2 viewModelTest = new TestConfigViewModel2(testConfig);

				var result = new TestConfigResultListViewItem
				{
					BindingContext = viewModelTest
				};
				return result;
			}

			private static View CreatePolarityView(ResultViewModel viewModel)
			{
				return new PolarityAnalysisView(viewModel);
			}

			private static View CreateContinuityView(ResultViewModel viewModel)
			{
				return new ContinuityAnalysisView(viewModel);
			}
		}
	}
}
