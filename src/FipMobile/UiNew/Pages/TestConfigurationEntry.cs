/*
 * Builds the contents of a test information entry: the selected test configuration, and beneath it
 * a line with the key orientation and fiber arrangement separated by a dash. Each label binds by
 * property name to the inherited binding context, using path constants from
 * TestConfigurationViewModel. The visibility of the second line is bound to that view model's
 * flag.
 */
using FipApp.ViewModels;
using FipMobile.Ui;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    class TestConfigurationEntry : TestInfoEntry
    {
        /// <summary>
        /// The view is created by a static method because it must exist before the base constructor
        /// runs.
        /// </summary>
        public TestConfigurationEntry() : base (CreateView())
        {
        }

        private static View CreateView()
        {
            Label testConfigLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Styles.DarkColor
            };
            // No source is set, so the binding resolves against whatever BindingContext the entry
            // inherits.
            testConfigLabel.SetBinding(Label.TextProperty, TestConfigurationViewModel.PropertySelectedTestConfig);

            Label orientationLabel = new Label()
            {
                TextColor = Styles.DarkColor
            };
            orientationLabel.SetBinding(Label.TextProperty, TestConfigurationViewModel.PropertySelectedKeyOrientation);

            Label separator = new Label { Text = "-", VerticalOptions = LayoutOptions.Center, TextColor = Styles.DarkColor };

            Label fiberArrangementLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Styles.DarkColor
            };
            fiberArrangementLabel.SetBinding(Label.TextProperty, TestConfigurationViewModel.PropertySelectedFiberArrangement);

            StackLayout fiberInfo = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
            // Hiding this row hides the orientation, dash and arrangement together, while the
            // configuration label stays visible.
            fiberInfo.SetBinding(StackLayout.IsVisibleProperty, TestConfigurationViewModel.PropertyMfInfoIsVisible);
            fiberInfo.Children.Add(orientationLabel);
            fiberInfo.Children.Add(separator);
            fiberInfo.Children.Add(fiberArrangementLabel);

            StackLayout configuration = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,

            };
            configuration.Children.Add(testConfigLabel);
            configuration.Children.Add(fiberInfo);

            StackLayout mainLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
            };

            // The only child: the horizontal outer layout wraps the vertical configuration stack.
            mainLayout.Children.Add(configuration);

            return mainLayout;
        }
    }
}
