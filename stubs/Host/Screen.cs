// Android host stand-in (plays the phone): the current page as text, and the elements a typed line acts on.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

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
            Walk(page, items, 0, null, false);
            // The tool bar shows the page's items and those of the pages holding it (a navigation page's own items).
            for (var holder = page; holder != null; holder = holder.Parent as Page)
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
                    var entryName = input.Placeholder ?? NeighbourLabel(input) ?? string.Empty;
                    items.Add(new ScreenItem
                    {
                        Kind = "entry", Text = entryName, Line = indent + "[entry " + entryName + "] = " + input.Text, Element = input,
                        Type = text =>
                        {
                            input.SetValueFromRenderer(InputView.TextProperty, text);
                            (input as Entry)?.SendCompleted();
                            (input as Editor)?.SendCompleted();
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
                case Picker picker:
                    var pickerName = picker.Title ?? NeighbourLabel(picker) ?? string.Empty;
                    items.Add(new ScreenItem
                    {
                        Kind = "entry", Text = pickerName, Line = indent + "[picker " + pickerName + "] = " + picker.SelectedItem + "  {" + string.Join(", ", picker.Items) + "}", Element = picker,
                        Type = text => picker.SetValueFromRenderer(Picker.SelectedIndexProperty, IndexOf(picker.Items, text))
                    });
                    return;
                case ListView list when (Platform.GetRenderer(list)?.View as Android.Views.ViewGroup)?.GetChildAt(0) is RecyclerView recycler:
                    // A list its renderer draws as a RecyclerView: the rows are the cells bound in its view holders, a tap clicks the row.
                    foreach (var row in recycler.ViewHolders.Select(x => x.ItemView as Android.Views.ViewGroup).SelectMany(x => Enumerable.Range(0, x.ChildCount).Select(x.GetChildAt)).OfType<BaseCellView>())
                    {
                        AddRow(row.Cell, items, depth, () => row.PerformClick());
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
                    foreach (var cell in table.LogicalChildren.OfType<Cell>())
                    {
                        AddRow(cell, items, depth, cell.SendTapped);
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

        private static void AddRow(Cell cell, List<ScreenItem> items, int depth, Action tap)
        {
            var text = cell is TextCell textCell
                ? string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(x => !string.IsNullOrEmpty(x)))
                : string.Join(" | ", Labels(cell).Select(x => x.Text));
            items.Add(new ScreenItem { Kind = "row", Text = text, Line = new string(' ', depth * 2) + "- " + text, Element = cell, Tap = tap });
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
