using Foundation;

namespace FastFotoMac.View
{
	[Register ("ViewEnhancment")]
	partial class ViewEnhancment
	{
		[Outlet]
		AppKit.NSButton buttonCancel { get; set; }

		[Outlet]
		AppKit.NSButtonCell label_button_stop { get; set; }

		[Outlet]
		AppKit.NSTextField label_please_wait { get; set; }

		[Outlet]
		AppKit.NSTextField label_progress { get; set; }

		[Outlet]
		AppKit.NSTextField label_scanned_photos_count { get; set; }

		[Outlet]
		AppKit.NSProgressIndicator progress_bar { get; set; }

		[Action ("OnStopEnhansmentClick:")]
		partial void OnStopEnhansmentClick (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (label_button_stop != null) {
				label_button_stop.Dispose ();
				label_button_stop = null;
			}

			if (label_please_wait != null) {
				label_please_wait.Dispose ();
				label_please_wait = null;
			}

			if (label_progress != null) {
				label_progress.Dispose ();
				label_progress = null;
			}

			if (label_scanned_photos_count != null) {
				label_scanned_photos_count.Dispose ();
				label_scanned_photos_count = null;
			}

			if (progress_bar != null) {
				progress_bar.Dispose ();
				progress_bar = null;
			}

			if (buttonCancel != null) {
				buttonCancel.Dispose ();
				buttonCancel = null;
			}
		}
	}
}
