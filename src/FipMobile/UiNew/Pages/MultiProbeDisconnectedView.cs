/*
 * Lists the probes the view model can see, lets the user tap one to select and connect to it, and
 * keeps the on-screen list in step with the view model's list. The list view's binding context is
 * bound to the view model's selection object, and FipList passes that object to its adapter
 * whenever the context changes. The adapter listens for update-count changes and, on the UI
 * thread, brings its own collection in line with a snapshot of the view model's list. Taps are
 * handled only between Activate and Deactivate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;
using Xamarin.Forms;
using FipMobile.Ui;
using System.Collections.ObjectModel;
using System.Linq;

namespace FipMobile.UiNew.Pages
{
    internal class MultiProbeDisconnectedView : DisconnectedView
    {
        private readonly ListView _probeList;

        public MultiProbeDisconnectedView(DisconnectedViewModel viewModel) : base(viewModel)
        {
            var titleLayout = new StackLayout{ Orientation = StackOrientation.Vertical };
            var title = new Label
            {
                Text = FipResources.Get("ProbeAvailables"), TextColor = Ui.Styles.DORLEREXLightBlue, FontSize=20, HorizontalOptions=LayoutOptions.Center
            };
            titleLayout.Children.Add(title);

            _probeList = new FipList();
            // Binds the list's BindingContext itself to the selection property, so the list
            // receives the ListSelectionViewModel as its context and passes it to the adapter in
            // OnBindingContextChanged.
            _probeList.SetBinding(BindingContextProperty, DisconnectedViewModel.PropertyFipsListSelection);
            titleLayout.Children.Add(_probeList);
            Content = titleLayout;
        }

        public override void Activate()
        {
            base.Activate();
            // Subscribing here and unsubscribing in Deactivate keeps exactly one handler attached
            // while the view is active, as long as the two calls alternate.
            _probeList.ItemTapped += ProbeListOnItemTapped;
        }

        public override void Deactivate()
        {
            _probeList.ItemTapped -= ProbeListOnItemTapped;
            base.Deactivate();
        }

        private void ProbeListOnItemTapped(object sender, ItemTappedEventArgs itemTappedEventArgs)
        {
            // The position is looked up in the view model's list, not the displayed one, so the
            // displayed order does not affect which probe is selected.
            int index = ViewModel.FipsListSelection.List.IndexOf((FipDescriptor)itemTappedEventArgs.Item);

            // A tapped item no longer in the view model's list gives -1 and the tap is dropped.
            if (index < 0)
            {
                return;
            }

            // The selection is set before the connect command runs so that it is already in place
            // when the command executes.
            ViewModel.FipsListSelection.SelectedIndex = index;

            ViewModel.ConnectSelectedFipCommand.Execute(null);
        }

        /// <summary>
        /// ListView whose items come from an adapter collection that mirrors whatever selection
        /// view model is in its binding context.
        /// </summary>
        internal class FipList : ListView
        {
            private readonly FipListAdapter _fipListAdapter;

            public FipList()
            {
                _fipListAdapter = new FipListAdapter();

                ItemsSource = _fipListAdapter;
                ItemTemplate = new DataTemplate(typeof(ProbeCell));
                HasUnevenRows = true;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                // A context that is not a ListSelectionViewModel of FipDescriptor becomes null,
                // which detaches the adapter from any previous view model.
                _fipListAdapter.SetViewModel(BindingContext as ListSelectionViewModel<FipDescriptor>);
            }

            /// <summary>
            /// Observable copy of the view model's list used as ItemsSource, changed only by adding
            /// and removing items rather than by replacing the whole source.
            /// </summary>
            private class FipListAdapter : ObservableCollection<FipDescriptor>
            {
                private ListSelectionViewModel<FipDescriptor> _viewModel;
                /// <summary>
                /// Shared by SetViewModel and UpdateList so the view model is not swapped while a
                /// list update is reading it.
                /// </summary>
                private readonly object _updateLock;

                public FipListAdapter()
                {
                    _updateLock = new object();
                }

                public void SetViewModel(ListSelectionViewModel<FipDescriptor> viewModel)
                {
                    // Setting the same instance again returns early, which prevents a second
                    // subscription to the same view model.
                    if (ReferenceEquals(viewModel, _viewModel))
                    {
                        return;
                    }

                    lock (_updateLock)
                    {
                        if (_viewModel != null)
                        {
                            _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                        }

                        _viewModel = viewModel;

                        if (_viewModel != null)
                        {
                            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                        }
                    }
                }

                private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
                {
                    // Only a change of the update count triggers a refresh; the update itself is
                    // queued onto the UI thread because it changes the bound collection.
                    if (e.PropertyName == ListSelectionViewModel.PropertyUpdateCount)
                    {
                        Device.BeginInvokeOnMainThread(UpdateList);
                    }
                }

                private void UpdateList()
                {
                    try
                    {
                        lock (_updateLock)
                        {
                            if (_viewModel == null)
                            {
                                // Without a view model the displayed list is emptied.
                                Clear();
                                return;
                            }

                            // A snapshot of the view model's list is taken so both passes compare
                            // against the same contents.
                            List<FipDescriptor> listCopy = _viewModel.List.ToList();
                            // Items to remove are collected first because the collection cannot be
                            // changed while it is being enumerated.
                            List<FipDescriptor> toRemove = this.Where(fipDescriptor => !listCopy.Contains(fipDescriptor)).ToList();

                            foreach (FipDescriptor fd in toRemove)
                            {
                                if (Contains(fd))
                                {
                                    Remove(fd);
                                }
                            }

                            // Missing items are appended at the end, so existing items keep their
                            // place. For example, shown [A, B] and view model [B, C]: A is
                            // removed, giving [B], then C is added, giving [B, C].
                            foreach (FipDescriptor fd2 in listCopy)
                            {
                                if (!Contains(fd2))
                                {
                                    Add(fd2);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any failure is logged and swallowed, leaving the list as far as it got.
                        Log.LogException(this, exception);
                    }
                }
            }
        }

        /// <summary>
        /// Row showing the probe's name and, under it, its serial number, both bound to the
        /// FipDescriptor in the cell's context.
        /// </summary>
        internal class ProbeCell : ViewCell
        {
            public ProbeCell()
            {
                var test = new Label
                {
                    TextColor = Ui.Styles.DORLEREXLightBlue
                };

                test.SetBinding(Label.TextProperty, FipDescriptor.PropertyName);

                var probeSerialNumber = new Label
                {
                    TextColor = Ui.Styles.DarkColor
                };
                probeSerialNumber.SetBinding(Label.TextProperty, FipDescriptor.PropertySerialNumber);

                var stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { test, probeSerialNumber },
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                // Two star columns split the width 0.3 to 0.7; the labels occupy only the first
                // column.
                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) } },
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                };

                grid.Children.Add(stackLayout, 0, 0);

                View = grid;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
            }
        }
    }
}
