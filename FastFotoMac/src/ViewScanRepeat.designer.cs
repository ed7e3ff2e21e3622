using Foundation;

namespace FastFotoMac
{
	[Register ("ViewScanRepeat")]
	partial class ViewScanRepeat
	{
		[Outlet]
		AppKit.NSButton buttonDoneScanning { get; set; }

		[Outlet]
		AppKit.NSButton buttonScanNextBatch { get; set; }

		[Outlet]
		AppKit.NSTextField label_foto_count { get; set; }

		[Outlet]
		AppKit.NSTextField label_have_more_foto { get; set; }

		[Outlet]
		AppKit.NSTextField label_place_more_foto { get; set; }

		[Action ("OnDoneScanClick:")]
		partial void OnDoneScanClick (Foundation.NSObject sender);

		[Action ("OnScanNextBathClick:")]
		partial void OnScanNextBathClick (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (label_foto_count != null) {
				label_foto_count.Dispose ();
				label_foto_count = null;
			}

			if (label_have_more_foto != null) {
				label_have_more_foto.Dispose ();
				label_have_more_foto = null;
			}

			if (label_place_more_foto != null) {
				label_place_more_foto.Dispose ();
				label_place_more_foto = null;
			}

			if (buttonScanNextBatch != null) {
				buttonScanNextBatch.Dispose ();
				buttonScanNextBatch = null;
			}

			if (buttonDoneScanning != null) {
				buttonDoneScanning.Dispose ();
				buttonDoneScanning = null;
			}
		}
	}
}
