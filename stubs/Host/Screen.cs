// Android host stand-in (plays the phone): the current page as text, and the elements a typed line acts on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidApplication = Android.App.Application;
using Image = Xamarin.Forms.Image;
using ListView = Xamarin.Forms.ListView;
using Switch = Xamarin.Forms.Switch;
using Button = Xamarin.Forms.Button;

namespace FipMobile.Host
{
    /// <summary>One thing shown on the screen: its line of text, what it is, and what a tap or typing does to it.</summary>
    internal sealed class ScreenItem
    {
        public string Kind { get; set; }

        public string Text { get; set; }

        public string Line { get; set; }

        public Element Element { get; set; }

        public Action Tap { get; set; }

        /// <summary>What a long press does (a list row), else null.</summary>
        public Action Hold { get; set; }

        public Action<string> Type { get; set; }
    }

    /// <summary>Reads a Forms page as the user sees it: visible elements in tree order.</summary>
    internal static class Screen
    {
        public static List<ScreenItem> Read(Page page)
        {
            var items = new List<ScreenItem>();
            if (page == null)
            {
                return items;
            }

            var title = string.IsNullOrEmpty(page.Title) ? "(" + page.GetType().Name + ")" : page.Title;
            items.Add(new ScreenItem { Kind = "title", Text = title, Line = "== " + title + " ==" });
            // The contextual action bar a long press opened stands over the tool bar: its items, and Done that ends it.
            var mode = AndroidApplication.CurrentActivity?.CurrentActionMode;
            if (mode != null)
            {
                foreach (var menuItem in Enumerable.Range(0, mode.Menu.Size()).Select(mode.Menu.GetItem).Where(x => x.IsVisible).Append(null))
                {
                    // An item without a title shows its icon.
                    var actionText = menuItem == null ? "Done" : !string.IsNullOrEmpty(menuItem.TitleFormatted) ? menuItem.TitleFormatted
                        : menuItem.IconResourceId != 0 ? AndroidApplication.Context.Resources.GetResourceEntryName(menuItem.IconResourceId) : "item";
                    items.Add(new ScreenItem { Kind = "toolbar", Text = actionText, Line = "[action bar] " + actionText, Tap = menuItem == null ? (Action)mode.Finish : () => mode.Click(menuItem) });
                }
            }

            // A tabbed page shows its tabs above the page of the selected one.
            if (page.Parent is TabbedPage tabbed)
            {
                foreach (var tab in tabbed.Children.ToList())
                {
                    items.Add(new ScreenItem { Kind = "button", Text = tab.Title, Line = "[tab] " + tab.Title + (tab == tabbed.CurrentPage ? " (selected)" : string.Empty), Element = tab, Tap = () => tabbed.CurrentPage = tab });
                }
            }

            Walk(page, items, 0, null, false);
            // The tool bar (hidden under an action bar) shows the page's items and those of the pages holding it (a navigation page's own items).
            for (var holder = mode == null ? page : null; holder != null; holder = holder.Parent as Page)
            {
                foreach (var toolbarItem in holder.ToolbarItems)
                {
                    var toolbarText = string.IsNullOrEmpty(toolbarItem.Text) ? ImageName(toolbarItem.IconImageSource) : toolbarItem.Text;
                    items.Add(new ScreenItem { Kind = "toolbar", Text = toolbarText, Line = "[toolbar] " + toolbarText, Element = toolbarItem, Tap = toolbarItem.Activate });
                }
            }

            return items;
        }

        private static void Walk(Element element, List<ScreenItem> items, int depth, Action inheritedTap, bool inRow)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            var indent = new string(' ', depth * 2);
            var tap = TapOf(element) ?? inheritedTap;
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text) && (!inRow || tap != null))
                    {
                        items.Add(new ScreenItem { Kind = "label", Text = label.Text, Line = indent + label.Text + (tap != null ? "  (tap)" : string.Empty), Element = label, Tap = tap });
                    }

                    return;
                case Button button:
                    var buttonText = button.Text ?? ImageName(button.ImageSource) ?? button.ClassId ?? string.Empty;
                    items.Add(new ScreenItem { Kind = "button", Text = buttonText, Line = indent + "[button] " + buttonText + (button.IsEnabled ? string.Empty : " (disabled)"), Element = button, Tap = button.SendClicked });
                    return;
                case InputView input:
                    // An entry without a label is named by the picker beside it (an identification field and the identifier it holds).
                    var entryName = input.Placeholder ?? NeighbourLabel(input) ?? input.Parent?.LogicalChildren.OfType<Picker>().Select(x => x.SelectedItem?.ToString()).FirstOrDefault() ?? string.Empty;
                    items.Add(new ScreenItem
                    {
                        Kind = "entry", Text = entryName, Line = indent + "[entry " + entryName + "] = " + input.Text, Element = input,
                        Type = text =>
                        {
                            // As a user's typing: the entry has the focus while it is written, and loses it after.
                            input.Focus();
                            // The whole text is set in one step, so TextChanged comes once rather
                            // than once per key as it does from a keyboard, and Completed is sent
                            // every time as if the done key were pressed.
                            input.SetValueFromRenderer(InputView.TextProperty, text);
                            (input as Entry)?.SendCompleted();
                            (input as Editor)?.SendCompleted();
                            input.Unfocus();
                        }
                    });
                    return;
                case Switch toggle:
                    var switchName = NeighbourLabel(toggle) ?? toggle.ClassId ?? string.Empty;
                    items.Add(new ScreenItem
                    {
                        Kind = "switch", Text = switchName, Line = indent + "[switch " + switchName + "] " + (toggle.IsToggled ? "on" : "off"), Element = toggle,
                        Tap = () => toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled)
                    });
                    return;
                case Slider slider:
                    var sliderName = slider.Parent?.LogicalChildren.OfType<Image>().Select(x => ImageName(x.Source)).FirstOrDefault() ?? NeighbourLabel(slider) ?? "slider";
                    items.Add(new ScreenItem
                    {
                        Kind = "entry", Text = sliderName, Line = indent + "[slider " + sliderName + "] = " + slider.Value + " (" + slider.Minimum + " to " + slider.Maximum + ")" + (slider.IsEnabled ? string.Empty : " (disabled)"), Element = slider,
                        Type = text =>
                        {
                            double value;
                            if (slider.IsEnabled && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                            {
                                slider.SetValueFromRenderer(Slider.ValueProperty, value);
                            }
                        }
                    });
                    return;
                case View segmented when Native(segmented) is RadioGroup group:
                    // Segments its renderer draws as radio buttons: a tap checks one, as a finger does.
                    foreach (var radio in Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).OfType<RadioButton>())
                    {
                        var state = (radio.Checked ? " (selected)" : string.Empty) + (radio.Enabled ? string.Empty : " (disabled)");
                        items.Add(new ScreenItem { Kind = "button", Text = radio.Text, Line = indent + "[segment] " + radio.Text + state, Element = segmented, Tap = () => { if (radio.Enabled) radio.PerformClick(); } });
                    }

                    return;
                case Picker picker:
                    var pickerName = picker.Title ?? NeighbourLabel(picker) ?? string.Empty;
                    // A text that matches no item gives index -1, which clears the selection, and
                    // a picker on the phone offers no such choice.
                    items.Add(new ScreenItem
                    {
                        Kind = "entry", Text = pickerName, Line = indent + "[picker " + pickerName + "] = " + picker.SelectedItem + "  {" + string.Join(", ", picker.Items) + "}", Element = picker,
                        Type = text => picker.SetValueFromRenderer(Picker.SelectedIndexProperty, IndexOf(picker.Items, text))
                    });
                    return;
                case ListView list when Native(list) is RecyclerView recycler:
                    // A list its renderer draws as a RecyclerView: the rows are the cells bound in its view holders, a tap clicks the row.
                    foreach (var holder in recycler.ViewHolders.Select(x => x.ItemView as Android.Views.ViewGroup))
                    {
                        foreach (var row in Enumerable.Range(0, holder.ChildCount).Select(holder.GetChildAt).OfType<BaseCellView>())
                        {
                            AddRow(row.Cell, items, depth, () => row.PerformClick(), () => row.PerformLongClick(), Highlighted(holder));
                        }
                    }

                    return;
                case ListView list when Native(list) is Android.Widget.ListView native && native.Adapter != null:
                    // A list its renderer draws as an Android list: the rows are its adapter's views, tapped and held through the list.
                    for (var i = 0; i < native.Adapter.Count; i++)
                    {
                        var position = i;
                        // Every row of the adapter is built here, not only those a real list would
                        // have on screen, and each GetView call gets no old view to reuse.
                        var view = native.Adapter.GetView(i, null, native);
                        AddRow((view as BaseCellView)?.Cell ?? list.Rows[i], items, depth, () => native.PerformItemClick(view, position, native.Adapter.GetItemId(position)),
                            () => native.PerformItemLongClick(view, position, native.Adapter.GetItemId(position)), Highlighted(view));
                    }

                    return;
                case ListView list:
                    for (var i = 0; i < list.Rows.Count; i++)
                    {
                        var index = i;
                        AddRow(list.Rows[i], items, depth, () => list.NotifyRowTapped(index));
                    }

                    return;
                case TableView table:
                    // Each section's title, then its rows.
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title))
                        {
                            items.Add(new ScreenItem { Kind = "label", Text = section.Title, Line = indent + section.Title, Element = table });
                        }

                        foreach (var cell in section)
                        {
                            AddRow(cell, items, depth, cell.SendTapped);
                        }
                    }

                    return;
                case WebView web when (Platform.GetRenderer(web) as WebViewRenderer)?.Control?.Text is string page:
                    // A web view shows the text of the page it loaded.
                    items.AddRange(page.Split('\n').Select(x => new ScreenItem { Kind = "label", Text = x, Line = indent + x, Element = web }));
                    return;
                case CarouselView carousel:
                    var shown = carousel.LogicalChildren.ElementAtOrDefault(carousel.Position);
                    if (shown != null)
                    {
                        Walk(shown, items, depth, tap, inRow);
                    }

                    return;
                case Image image when tap != null && (TapOf(image) != null || !Labels(element.Parent).Any()):
                    var imageName = ImageName(image.Source) ?? image.ClassId ?? "image";
                    items.Add(new ScreenItem { Kind = "label", Text = imageName, Line = indent + "[tap] " + imageName, Element = image, Tap = tap });
                    return;
            }

            foreach (var child in element.LogicalChildren.ToList())
            {
                Walk(child, items, depth, tap, inRow);
            }
        }

        private static void AddRow(Cell cell, List<ScreenItem> items, int depth, Action tap, Action hold = null, bool selected = false)
        {
            var text = cell is TextCell textCell
                ? string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(x => !string.IsNullOrEmpty(x)))
                : string.Join(" | ", Labels(cell).Select(x => x.Text));
            // A row whose view has a tap gesture takes the tap there, as a finger on it does.
            var line = new string(' ', depth * 2) + "- " + text + (selected ? "  (selected)" : string.Empty);
            items.Add(new ScreenItem { Kind = "row", Text = text, Line = line, Element = cell, Tap = TapOf((cell as ViewCell)?.View) ?? tap, Hold = hold });
            foreach (var child in cell.LogicalChildren.ToList())
            {
                Walk(child, items, depth + 1, null, true);
            }
        }

        /// <summary>What tapping the element does through its tap gesture recognizers (null when it has none).</summary>
        private static Action TapOf(Element element)
        {
            if (!(element is View view))
            {
                return null;
            }

            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            return taps.Count == 0 ? (Action)null : () => taps.ForEach(x => x.SendTapped(view));
        }

        /// <summary>The visible labels with text under the element, in tree order.</summary>
        private static IEnumerable<Label> Labels(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
            {
                yield break;
            }

            if (element is Label label && !string.IsNullOrEmpty(label.Text))
            {
                yield return label;
            }

            foreach (var child in element.LogicalChildren.ToList())
            {
                foreach (var found in Labels(child))
                {
                    yield return found;
                }
            }
        }

        /// <summary>The text that names a switch or entry: the label just before it among its siblings (else after it), looking one level up when it stands alone.</summary>
        private static string NeighbourLabel(Element element)
        {
            for (var level = 0; level < 2 && element?.Parent != null; level++, element = element.Parent)
            {
                var siblings = element.Parent.LogicalChildren.ToList();
                var at = siblings.IndexOf(element);
                var before = siblings.Take(at).Reverse().SelectMany(x => Labels(x).Reverse()).FirstOrDefault();
                var after = siblings.Skip(at + 1).SelectMany(Labels).FirstOrDefault();
                if ((before ?? after) != null)
                {
                    return (before ?? after).Text;
                }
            }

            return null;
        }

        /// <summary>The native view the element's renderer holds (null when it has no renderer or none).</summary>
        private static Android.Views.View Native(VisualElement element)
        {
            var view = Platform.GetRenderer(element)?.View as Android.Views.ViewGroup;
            return view != null && view.ChildCount > 0 ? view.GetChildAt(0) : null;
        }

        /// <summary>Whether a row's view or one of its parts is coloured, as a list marks the rows selected in its action bar.</summary>
        private static bool Highlighted(Android.Views.View row)
        {
            var parts = row is Android.Views.ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).Prepend(row) : new[] { row };
            return parts.Any(x => (x?.Background as ColorDrawable)?.Color.A > 0);
        }

        private static string ImageName(ImageSource source)
        {
            return (source as FileImageSource)?.File;
        }

        private static int IndexOf(IList<string> choices, string text)
        {
            var index = choices.ToList().FindIndex(x => string.Equals(x, text, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? index : choices.ToList().FindIndex(x => x != null && x.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>The first item of the kinds whose text is the text (ignoring case), else the first whose text contains it.</summary>
        public static ScreenItem Find(IEnumerable<ScreenItem> items, string text, Func<ScreenItem, bool> kind)
        {
            var candidates = items.Where(kind).Where(x => x.Text != null).ToList();
            return candidates.FirstOrDefault(x => string.Equals(x.Text.Trim(), text, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(x => x.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
