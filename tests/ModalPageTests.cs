/*
 * Opens each modal page by setting ModalState on ApplicationStatesSubject. It then checks the page
 * on top of the modal stack and the view model bound to an element under it, and that back both
 * closes the page and resets the state to None. The test configuration test changes the selected
 * configuration through the page, connects, checks that the probe's handle carries it, and then
 * restores the original through the page. Elements walks the visible element tree and is also used
 * by the other test classes here. TapLabel and TapRow fire tap gestures and list taps directly,
 * without a renderer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FipApp.States;
using FipMobile.Ui.Pages;
using FipMobile.ViewModels.Archive;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The modal pages the main page shows for a modal state, before and after a capture (naming J09, identification J10,
    /// result J07, analysis configuration J14, archive J15), and the test configuration page (J12) whose selection goes to the probe.
    /// </summary>
    [Collection("phone")]
    public class ModalPageTests
    {
        private readonly Phone _phone;

        public ModalPageTests(Phone phone)
        {
            _phone = phone;
        }

        private static ApplicationStatesSubject States => Phone.Get<ApplicationStatesSubject>();

        /// <summary>
        /// With captured true, ConnectAndCapture runs first. Identification and Naming open
        /// different page types before and after a capture.
        /// </summary>
        [Theory]
        [InlineData(ModalState.Identification, false, typeof(IdentificationHubPage), typeof(IdentificationFieldViewModel))]
        [InlineData(ModalState.Naming, false, typeof(IdentificationHubPage), typeof(AutonamingViewModel))]
        [InlineData(ModalState.AnalysisConfiguration, false, typeof(AnalysisConfigurationPage), typeof(AnalysisConfigurationViewModel))]
        [InlineData(ModalState.Identification, true, typeof(ModalIdentificationPage), typeof(IdentificationFieldViewModel))]
        [InlineData(ModalState.Naming, true, typeof(ModalAutonamingPage), typeof(AutonamingViewModel))]
        [InlineData(ModalState.Result, true, typeof(ResultPage), typeof(TestConfigViewModel2))]
        [InlineData(ModalState.Archive, true, typeof(TabbedArchivePage), typeof(CMaxArchiveViewModel))]
        public void EachModalStateOpensItsPageBoundToItsViewModelAndBackClosesIt(ModalState state, bool captured, Type page, Type viewModel)
        {
            _phone.PassDisclosure();
            _phone.ToDisconnectedView();
            if (captured)
            {
                _phone.ConnectAndCapture();
            }

            var mainPage = _phone.Ui(() => Application.Current.VisiblePage);
            _phone.Ui(() => States.SetModalState(state));
            // Checks the type of the last page on the modal stack rather than VisiblePage.
            Assert.True(_phone.WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()?.GetType() == page, 10), state + " does not open " + page.Name);
            // Passes when any visible element has a BindingContext of the view model type or a
            // type derived from it.
            Assert.True(_phone.Ui(() => Elements(Application.Current.VisiblePage).Any(e => viewModel.IsInstanceOfType(e.BindingContext))), page.Name + " shows no " + viewModel.Name);

            _phone.Ui(() => Android.App.Application.CurrentActivity.OnBackPressed());
            // Closing the page must also put ModalState back to None.
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage == mainPage && States.ModalState == ModalState.None, 10), page.Name + " does not close");
            _phone.ToDisconnectedView();
        }

        [Fact]
        public void TheTestConfigurationPageListsTheFactoryConfigurationsAndTheOneSelectedThereGoesToTheProbe()
        {
            _phone.PassDisclosure();
            _phone.ToDisconnectedView();
            var repository = _phone.Ui(() => Phone.Get<ITestConfigRepository>());
            // The starting selection is restored at the end of the test.
            var original = _phone.Ui(() => repository.SelectedTestConfig.Name);
            Assert.Equal("SF SM PC", original);

            SelectThroughThePage(original, "Single-mode APC", "SF SM APC");
            Assert.Equal("SF SM APC", _phone.Ui(() => repository.SelectedTestConfig.Name));
            _phone.ConnectAndCapture();
            var connection = _phone.Ui(() => Phone.Get<ConnectionInfoBase>());
            // After connecting, the handle's TestConfig must carry the name selected on the page.
            Assert.Equal("SF SM APC", _phone.Ui(() => connection.FipHandle.TestConfig.Name));

            _phone.ToDisconnectedView();
            SelectThroughThePage("SF SM APC", "Single-mode", original);
            Assert.Equal(original, _phone.Ui(() => repository.SelectedTestConfig.Name));
        }

        /// <summary>
        /// Opens the test configuration page from the selected one on the main page, changes the fiber type of the analysis
        /// configuration (Edit), checks that the list holds the one factory configuration of that type, taps it and closes the page.
        /// </summary>
        private void SelectThroughThePage(string shown, string fiberType, string testConfig)
        {
            // Names of the configurations that the user did not import, read before the page
            // opens.
            var factory = _phone.Ui(() => Phone.Get<ITestConfigRepository>().TestConfigs.Where(c => !c.UserImported).Select(c => c.Name).ToList());
            var mainPage = _phone.Ui(() => Application.Current.VisiblePage);
            _phone.Ui(() => TapLabel(shown));
            Assert.True(_phone.WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is TestConfigurationsPage, 10), "the test configuration page does not open");
            // At first the page lists only the configuration shown on the main page.
            Assert.Equal(new[] { shown }, _phone.Ui(() => ListedNames()));

            _phone.Ui(() => StartTests.TapButton("Edit"));
            Assert.True(_phone.WaitFor(() => StartTests.Texts(Application.Current.VisiblePage).Contains("Fiber type"), 10), "the analysis configuration does not open");
            _phone.Ui(() => TapLabel("Fiber type"));
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage.Title == "Fiber type", 10), "the fiber types are not shown");
            _phone.Ui(() => TapRow(fiberType));
            // The second back press returns to the configuration list, which is checked next.
            _phone.Ui(() => Android.App.Application.CurrentActivity.OnBackPressed());
            _phone.Ui(() => Android.App.Application.CurrentActivity.OnBackPressed());

            // After the fiber type changes, exactly one configuration must be listed. For example,
            // Single-mode APC gives SF SM APC.
            Assert.True(_phone.WaitFor(() => ListedNames().SequenceEqual(new[] { testConfig }), 10), testConfig + " is not listed");
            Assert.Contains(testConfig, factory);
            _phone.Ui(() => TapRow(testConfig));
            // Closes the configuration page, which leads back to the main page showing the new
            // name.
            _phone.Ui(() => Android.App.Application.CurrentActivity.OnBackPressed());
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage == mainPage && StartTests.Texts(mainPage).Contains(testConfig), 10), "the main page does not show " + testConfig);
        }

        internal static List<string> ListedNames()
        {
            // Single requires exactly one visible ListView. Rows that are not TestConfigViewModel2
            // are left out.
            return Elements(Application.Current.VisiblePage).OfType<ListView>().Single().RowItems.OfType<TestConfigViewModel2>().Select(c => c.Name).ToList();
        }

        /// <summary>
        /// Taps the row of the shown list that holds the text.
        /// </summary>
        private static void TapRow(string text)
        {
            var list = Elements(Application.Current.VisiblePage).OfType<ListView>().Single();
            // FindIndex gives -1 when no row's texts contain the text, and the assert reports that
            // case.
            var index = list.Rows.ToList().FindIndex(r => StartTests.Texts(r).Contains(text));
            Assert.True(index >= 0, "no row " + text);
            list.NotifyRowTapped(index);
        }

        /// <summary>
        /// Taps the label with the text where a tap gesture takes it.
        /// </summary>
        internal static void TapLabel(string text)
        {
            // Climbs from the first label with the text to the nearest element that is a View with
            // a tap gesture. The label itself counts if it has one.
            Element element = Elements(Application.Current.VisiblePage).OfType<Label>().First(l => l.Text == text);
            while (!(element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
            {
                element = element.Parent;
            }

            ((View)element).GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped((View)element));
        }

        /// <summary>
        /// The element and the shown elements under it.
        /// </summary>
        internal static IEnumerable<Element> Elements(Element element)
        {
            // An invisible element hides its whole subtree. Elements that are not VisualElement
            // are always walked.
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return Enumerable.Empty<Element>();
            }

            // Depth-first order: the element comes before its logical children, which are visited
            // recursively.
            return new[] { element }.Concat(element.LogicalChildren.SelectMany(Elements));
        }
    }
}
