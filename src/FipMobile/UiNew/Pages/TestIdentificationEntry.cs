/*
 * Shows a test's identification fields as a two-column list of name and value labels inside the
 * common entry layout. The nested grid follows its bound TestIdentificationViewModel and rebuilds
 * its rows on the main thread whenever the value changes. It reuses label pairs it already created
 * and removes any left over. The outer entry hands that grid to the base constructor, which places
 * it under the title, and exposes Refresh so a parent can redraw the rows on demand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FipApp.ViewModels;
using FipMobile.Ui;
using FipMobile.Ui.Utilities;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class TestIdentificationEntry:TestInfoEntry
    {
        readonly IdentificationView _identificationView;

        /// <summary>
        /// Chains to the private constructor so one grid instance is both given to the base layout
        /// and kept in the field; Refresh then redraws the grid that is actually on screen.
        /// </summary>
        public TestIdentificationEntry()
            :this(new IdentificationView())
        {
            
        }

        TestIdentificationEntry(IdentificationView identificationView)
            :base(identificationView)
        {
            _identificationView = identificationView;
        }

        /// <summary>
        /// The grid queues the redraw on the main thread, so this returns before any label changes.
        /// </summary>
        public void Refresh()
        {
            _identificationView.Refresh();
        }


        /// <summary>
        /// TestInfoEntry always creates the expand button. If we don't want it to be visible, we just remove the button view.
        /// </summary>
        /// <param name="isExpandButtonVisible">Sets expand button to visible or hidden</param>
        public void UpdateExpandButton(bool isExpandButtonVisible)
        {
            // Passing true leaves the layout untouched, and nothing in this class adds a removed
            // button back.
            if (!isExpandButtonVisible)
            {
                for (var i=0;i<Children.Count; i++)
                {
                    // The base entry's direct child is the horizontal row, so the arrow is found
                    // one level down, next to the title column.
                    var stackLayout = Children[i] as StackLayout;
                    for (var j = 0; j < stackLayout.Children.Count; j++)
                    {
                        var child = stackLayout.Children[j];
                        // Matches the ClassId the base constructor assigns to the arrow image, so
                        // the button is found by tag rather than by position.
                        if (child.ClassId == "ExpandButton")
                        {
                            stackLayout.Children.Remove(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two equal star-width columns; row i holds the label pair for the i-th field, and _lines
        /// keeps the pairs in row order so Refresh can reuse them.
        /// </summary>
        class IdentificationView:Grid
        {
            TestIdentificationViewModel _viewModel;
            readonly List<Tuple<Label, Label>> _lines;
            public IdentificationView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand;

                ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(0.4, GridUnitType.Star)
                });
                ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(0.4, GridUnitType.Star)
                });
                _lines = new List<Tuple<Label, Label>>();

                IsEnabled = false;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                // Detaches from the previous model first, so a context change does not leave it
                // calling Refresh on this grid.
                if(_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                }

                _viewModel = BindingContext as TestIdentificationViewModel;
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                    // Draws the rows at once for the new model instead of waiting for its next
                    // value change.
                    Refresh();
                }
            }

            void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only the value property triggers a redraw; title and visibility are handled by
                // the base entry.
                if (e.PropertyName == TestInfoEntryViewModel.PropertyValue)
                {
                    Refresh();
                }
            }

            public void Refresh()
            {
                // Posting lets PropertyChanged come from any thread, and Children and _lines
                // change together in one queued action.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var i = 0;
                    foreach (var identificationField in _viewModel.Value)
                    {
                        // use an already existing one or create a new one
                        Tuple<Label, Label> labels;
                        // i reaches _lines.Count only when every stored pair is in use, so a new
                        // pair is created in row i; otherwise pair i is reused. Example: 2 stored
                        // pairs and 3 fields reuse rows 0 and 1 and create row 2.
                        if (i == _lines.Count)
                        {
                            Label newLabel = new Label
                            {
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Styles.DarkColor
                            };

                            Label newLabel2 = new Label
                            {
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Styles.DarkColor
                            };

                            Children.Add(newLabel, 0, i);
                            Children.Add(newLabel2, 1, i);

                            labels = new Tuple<Label, Label>(newLabel, newLabel2);
                            _lines.Add(labels);
                        }
                        else
                        {
                            labels = _lines[i];
                            labels.Item1.IsVisible = true;
                            labels.Item2.IsVisible = true;
                        }

                        // update the texts
                        if (identificationField.CustomField)
                        {
                            labels.Item1.Text = identificationField.CustomIdentifier;
                        }
                        else
                        {
                            labels.Item1.Text = identificationField.Name;
                        }

                        labels.Item2.Text = identificationField.Value;

                        i++;
                    }

                    // delete the unused ones
                    var toDelete = _lines.GetRange(i, _lines.Count - i);
                    foreach (var lines in toDelete)
                    {
                        Children.Remove(lines.Item1);
                        Children.Remove(lines.Item2);
                        _lines.Remove(lines);
                    }
                });
            }
        }

    }
}
