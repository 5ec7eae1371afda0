/*
 * Drives the app's first launch and checks what it shows. It checks that the disclosure mentions
 * location and that its second privacy link sends a view intent for the link text. After the
 * disclosure is passed, it waits for the main page to show the simulated probe in the Disconnected
 * state with a Start live video button. Shared helpers walk the visible logical tree of the
 * current page to collect label texts and button names, find a button by name, tap it, or tell
 * whether it would take a tap.
 */
using System.Collections.Generic;
using System.Linq;
using FipApp.States;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The start of the program (J23 first launch, then the main screen with the detected probe).
    /// </summary>
    [Collection("phone")]
    public class StartTests
    {
        private readonly Phone _phone;

        public StartTests(Phone phone)
        {
            _phone = phone;
        }

        [Fact]
        public void FirstLaunchShowsTheDisclosureThenTheDisconnectedViewWithTheSimulatedProbe()
        {
            var disclosure = _phone.Disclosure;
            Assert.True(disclosure != null, "the first launch shows no disclosure");
            Assert.Contains(_phone.Ui(() => Texts(disclosure)), t => t.Contains("location"));

            // Each page's privacy policy link opens the policy in another app.
            var links = _phone.Ui(() => ModalPageTests.Elements(disclosure).OfType<Label>().Where(l => l.GestureRecognizers.Any()).ToList());
            Assert.Equal(2, links.Count);
            // The intent count is taken before the tap so the check below, through Skip(before),
            // looks only at intents sent after it.
            var before = Android.App.Application.OutsideIntents.Count;
            _phone.Ui(() => links[1].GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(links[1]));
            // An intent matches when its action is ActionView and its data equals the tapped
            // label's text.
            Assert.True(_phone.WaitFor(() => Android.App.Application.OutsideIntents.Skip(before)
                .Any(i => i.Intent.Action == Android.Content.Intent.ActionView && i.Intent.Data.ToString() == links[1].Text), 10), "the privacy policy does not open");
            _phone.PassDisclosure();
            Assert.True(_phone.WaitFor(() => Texts(Application.Current.VisiblePage).Any(t => t.Contains("WifiSimulator")), 20), "the simulated probe is not shown");
            var container = FipMobile.Droid.FipApplicationAndroid.Current.Container;
            Assert.Equal(ApplicationState.Disconnected, _phone.Ui(() => container.Get<ApplicationStatesSubject>().ApplicationState));
            Assert.Contains("Start live video", _phone.Ui(() => Texts(Application.Current.VisiblePage)));
        }

        internal static List<string> Texts(Element root)
        {
            var texts = new List<string>();
            Walk(root, e =>
            {
                switch (e)
                {
                    // Texts are collected in pre-order, parents before their children.
                    case Label label when label.Text != null:
                        texts.Add(label.Text);
                        break;
                    // An image-only button contributes its image file name, so it can be matched
                    // like a text button.
                    case Button button when Name(button) != null:
                        texts.Add(Name(button));
                        break;
                }
            });
            return texts;
        }

        internal static void TapButton(string text)
        {
            var found = FindButton(text);
            Assert.NotNull(found);
            found.SendClicked();
        }

        /// <summary>
        /// Whether the shown button with the text takes a tap: enabled, its command able to run (Start live video once
        /// the detected probe is selected).
        /// </summary>
        internal static bool CanTap(string text)
        {
            var found = FindButton(text);
            // A button with no command counts as tappable, since a null from the ?. comparison is
            // not equal to false.
            return found != null && found.IsEnabled && found.Command?.CanExecute(found.CommandParameter) != false;
        }

        private static Button FindButton(string text)
        {
            Button found = null;
            Walk(Application.Current.VisiblePage, e =>
            {
                // The found == null check keeps the first match in walk order when several buttons
                // share a name.
                if (found == null && e is Button button && Name(button) == text)
                {
                    found = button;
                }
            });
            return found;
        }

        /// <summary>
        /// A button's text, or the file of its image.
        /// </summary>
        private static string Name(Button button) => button.Text ?? (button.ImageSource as FileImageSource)?.File;

        private static void Walk(Element element, System.Action<Element> visit)
        {
            // A hidden element is skipped together with all its descendants, even visible ones.
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            visit(element);
            // The children are copied to a list before the loop, so the walk goes over a fixed
            // snapshot of them.
            foreach (var child in element.LogicalChildren.ToList())
            {
                Walk(child, visit);
            }
        }
    }
}
