/*
 * Hosts an AndroidMultiselectListView for a MultiselectListView element. When an element attaches,
 * the data source and the native list are created once and then reused, and the renderer
 * subscribes to the element's delegate-change and refresh events. When the element detaches, it
 * unsubscribes, clears the native control and disposes the list. A refresh stops any action mode
 * before reloading, and a delegate change is passed to the data source.
 */
using System.Collections;
using FipMobile.Droid.Ui.Views.MultiselectListView;
using FipMobile.Ui.Controls.MultiselectView;
using Ralsanex.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace FipMobile.Droid.Ui.Renderers
{
    public class MultiselectListViewRenderer : ViewRenderer<MultiselectListView, AndroidMultiselectListView>
    {
        private AndroidMultiselectListView _multiselectListView;
        private AndroidMultiselectListViewDataSource _dataSource;

        public MultiselectListViewRenderer() : base(RunningDevice.Current.GetAppContext<Android.Content.Context>())
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MultiselectListView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement is null)
            {
                // A null NewElement is taken to mean detaching, so OldElement is expected to be
                // set here.
                e.OldElement.DelegateChanged -= OnMultiselectViewDelegateChanged;
                e.OldElement.Refreshing -= OnRefreshAsked;
                SetNativeControl(null);
                if (_multiselectListView != null)
                {
                    _multiselectListView.Dispose();
                    _multiselectListView = null;
                    return;
                }
            }
            else
            {
                // Built only once, so a later element reuses the data source made from the first
                // element's items, template and delegate until the list is disposed.
                if (_multiselectListView is null)
                {
                    _dataSource = new AndroidMultiselectListViewDataSource(e.NewElement.ItemsSource as IList, e.NewElement.ItemTemplate, e.NewElement.Delegate, Element);
                    _multiselectListView = new AndroidMultiselectListView(_dataSource);
                }

                SetNativeControl(_multiselectListView);
                e.NewElement.DelegateChanged += OnMultiselectViewDelegateChanged;
                e.NewElement.Refreshing += OnRefreshAsked;
            }
        }

        private void OnRefreshAsked(object sender, object args)
        {
            // Action mode is stopped before the data is reloaded.
            _multiselectListView.StopActionMode();
            _multiselectListView.ReloadData();
        }

        private void OnMultiselectViewDelegateChanged(object sender, IMultiselectListViewDelegate viewDelegate)
        {
            // Only the delegate is swapped; the items and the template stay as they were.
            _dataSource.Delegate = viewDelegate;
        }
    }
}
