using Foundation;

namespace FastFotoMac.View
{
	[Register ("ViewScaning")]
	partial class ViewScaning
	{
		[Outlet]
		AppKit.NSButton buttonCancelScanning { get; set; }

		[Outlet]
		AppKit.NSButtonCell label_button_stop_scan { get; set; }

		[Outlet]
		AppKit.NSTextField label_scaning_wait { get; set; }

		[Outlet]
		AppKit.NSProgressIndicator progressIndicator { get; set; }

		[Outlet]
		ProcessingView viewImageAcquiring { get; set; }

		[Outlet]
		AppKit.NSImageView viewScannedImage { get; set; }

		[Action ("OnStopScanClick:")]
		partial void OnStopScanClick (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (viewImageAcquiring != null) {
				viewImageAcquiring.Dispose ();
				viewImageAcquiring = null;
			}

			if (buttonCancelScanning != null) {
				buttonCancelScanning.Dispose ();
				buttonCancelScanning = null;
			}

			if (label_button_stop_scan != null) {
				label_button_stop_scan.Dispose ();
				label_button_stop_scan = null;
			}

			if (label_scaning_wait != null) {
				label_scaning_wait.Dispose ();
				label_scaning_wait = null;
			}

			if (progressIndicator != null) {
				progressIndicator.Dispose ();
				progressIndicator = null;
			}

			if (viewScannedImage != null) {
				viewScannedImage.Dispose ();
				viewScannedImage = null;
			}
		}
	}
}
