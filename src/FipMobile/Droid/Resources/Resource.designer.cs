#pragma warning disable 1591

namespace FipMobile.Droid {
	
	
	public partial class Resource {
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f080000
			public const int SegmentedControlButtonFirst = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int SegmentedControlButtonLast = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int SegmentedControlButtonNormal = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int background = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int check_all = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int ic_delete = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int ic_hide_test_config = 2131230726;
			
			// aapt resource value: 0x7f080007
			public const int ic_show_test_config = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int share_bold = 2131230728;
			
			// aapt resource value: 0x7f080009
			public const int splash = 2131230729;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f0c0000
			public const int SplashScreen = 2131492864;
			
			// aapt resource value: 0x7f0c0001
			public const int segmented_control = 2131492865;
			
			// aapt resource value: 0x7f0c0002
			public const int segmented_control_button = 2131492866;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f100000
			public const int image_share_filepaths = 2131755008;
			
			// aapt resource value: 0x7f100001
			public const int provider_paths = 2131755009;
			
			// aapt resource value: 0x7f100002
			public const int standalone_badge = 2131755010;
			
			// aapt resource value: 0x7f100003
			public const int standalone_badge_gravity_bottom_end = 2131755011;
			
			// aapt resource value: 0x7f100004
			public const int standalone_badge_gravity_bottom_start = 2131755012;
			
			// aapt resource value: 0x7f100005
			public const int standalone_badge_gravity_top_start = 2131755013;
			
			// aapt resource value: 0x7f100006
			public const int standalone_badge_offset = 2131755014;
			
			// aapt resource value: 0x7f100007
			public const int xamarin_essentials_fileprovider_file_paths = 2131755015;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
