/*
 * Android renderer for the test configuration list. When a Forms list is attached, it wraps the
 * native list's adapter in a TestConfigurationListViewAdapter bound to that list's view model, and
 * installs the wrapper as adapter and as click and long-click listener. The wrapper made for a
 * previous element is disposed.
 */
using Android.Content;
using FipMobile.Ui.TestConfiguration;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Ralsanex.Mvvm;
using Xamarin.Forms.Platform.Android;

namespace FipMobile.Droid.Ui.Views.TestConfiguration
{
    public class TestConfigurationListViewRenderer : ListViewRenderer
    {
        TestConfigurationListViewAdapter _proxyAdapter;

        public TestConfigurationListViewRenderer () : base (RunningDevice.Current.GetAppContext<Context>()) {
        }

		protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.ListView> e) {
           
			base.OnElementChanged (e);

            if (e.OldElement != null) {
                if (_proxyAdapter != null) {
                    _proxyAdapter.Dispose ();
                }
                _proxyAdapter = null;
            }

            if (e.NewElement != null) {
                var testConfigListView = (TestConfigListView)e.NewElement;
                var viewModel = testConfigListView.BindingContext as TestConfigurationFilteredListViewModel;

                // The native adapter must be a HeaderViewListAdapter around the Forms cell
                // adapter. base.OnElementChanged runs first so Control and its adapter already
                // exist.
                _proxyAdapter = new TestConfigurationListViewAdapter (Control.Adapter as Android.Widget.HeaderViewListAdapter, viewModel);
                Control.Adapter = _proxyAdapter;
                Control.OnItemClickListener = _proxyAdapter;
                Control.OnItemLongClickListener = _proxyAdapter;
            }
        }
    }
}
