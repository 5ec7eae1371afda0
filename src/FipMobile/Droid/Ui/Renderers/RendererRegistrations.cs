using FipMobile.Droid.Ui.Controls;
using FipMobile.Droid.Ui.Renderers;
using FipMobile.Droid.Ui.Views.TestConfiguration;
using FipMobile.Ui;
using FipMobile.Ui.Base;
using FipMobile.Ui.Controls;
using FipMobile.Ui.Controls.MultiselectView;
using FipMobile.Ui.DragAndDrop;
using FipMobile.Ui.Identifications;
using FipMobile.Ui.TestConfiguration;
using FipMobile.Ui.Views;
using FipMobile.UiNew.LiveVideo;
using FipMobile.UiNew.Mpo;
using Xamarin.Forms;

// The renderer of each custom element: the platform makes one for each such element on a shown page.
[assembly: ExportRenderer(typeof(BatteryLevelView), typeof(BatteryLevelViewRenderer))]
[assembly: ExportRenderer(typeof(CustomStackLayout), typeof(CustomStackLayoutRenderer))]
[assembly: ExportRenderer(typeof(DragField), typeof(DragFieldRenderer))]
[assembly: ExportRenderer(typeof(DropZone), typeof(DropZoneRenderer))]
[assembly: ExportRenderer(typeof(FiberImage), typeof(FiberImageRenderer))]
[assembly: ExportRenderer(typeof(FocusView), typeof(FocusViewRenderer))]
[assembly: ExportRenderer(typeof(IdentificationPicker), typeof(IdentificationPickerRenderer))]
[assembly: ExportRenderer(typeof(LiveVideoFocusView), typeof(LiveVideoFocusViewRenderer))]
[assembly: ExportRenderer(typeof(LiveVideoView), typeof(LiveVideoViewRenderer))]
[assembly: ExportRenderer(typeof(LocalHtmlWebView), typeof(LocalHtmlWebViewRenderer))]
[assembly: ExportRenderer(typeof(MeasureImageView), typeof(ZoomableImageRenderer))]
[assembly: ExportRenderer(typeof(MultiselectListView), typeof(MultiselectListViewRenderer))]
[assembly: ExportRenderer(typeof(SegmentedControl), typeof(SegmentedControlRenderer))]
[assembly: ExportRenderer(typeof(TestConfigListView), typeof(TestConfigurationListViewRenderer))]
[assembly: ExportRenderer(typeof(Switch), typeof(MySwitchRenderer))]
