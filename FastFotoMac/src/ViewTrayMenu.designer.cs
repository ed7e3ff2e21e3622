using AppKit;
using Foundation;

using FastFotoCore;

namespace FastFotoMac
{
	public partial class ViewTrayMenu
	{
		[Outlet]
		private NSButton buttonAdvancedScanning { get; set; }

		[Outlet]
		private NSButton buttonDocumentScanning { get; set; }

		[Outlet]
		private NSButton buttonPhotoScanning { get; set; }

		[Outlet]
		private NSButton buttonReceiptScanning { get; set; }

		[Outlet]
		private NSTextField labelDocumentCapture { get; set; }

		[Outlet]
		private NSTextField labelFastFoto { get; set; }

		[Outlet]
		private NSTextField labelHeaderHint { get; set; }

		[Outlet]
		private NSTextField labelReceiptOrganizer { get; set; }

		[Outlet]
		private NSTextField labelScan { get; set; }

		[Outlet]
		private NSView viewDocumentCapture { get; set; }

		[Outlet]
		private NSView viewFastFoto { get; set; }

		[Outlet]
		private NSView viewHeader { get; set; }

		[Outlet]
		private NSView viewReceiptOrganizer { get; set; }

		[Outlet]
		private NSView viewScan { get; set; }

		[Outlet]
		private NSTextField labelTrayTitle { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (buttonAdvancedScanning != null) {
				buttonAdvancedScanning.Dispose ();
				buttonAdvancedScanning = null;
			}

			if (buttonDocumentScanning != null) {
				buttonDocumentScanning.Dispose ();
				buttonDocumentScanning = null;
			}

			if (buttonPhotoScanning != null) {
				buttonPhotoScanning.Dispose ();
				buttonPhotoScanning = null;
			}

			if (buttonReceiptScanning != null) {
				buttonReceiptScanning.Dispose ();
				buttonReceiptScanning = null;
			}

			if (labelDocumentCapture != null) {
				labelDocumentCapture.Dispose ();
				labelDocumentCapture = null;
			}

			if (labelFastFoto != null) {
				labelFastFoto.Dispose ();
				labelFastFoto = null;
			}

			if (labelHeaderHint != null) {
				labelHeaderHint.Dispose ();
				labelHeaderHint = null;
			}

			if (labelReceiptOrganizer != null) {
				labelReceiptOrganizer.Dispose ();
				labelReceiptOrganizer = null;
			}

			if (labelScan != null) {
				labelScan.Dispose ();
				labelScan = null;
			}

			if (viewDocumentCapture != null) {
				viewDocumentCapture.Dispose ();
				viewDocumentCapture = null;
			}

			if (viewFastFoto != null) {
				viewFastFoto.Dispose ();
				viewFastFoto = null;
			}

			if (viewHeader != null) {
				viewHeader.Dispose ();
				viewHeader = null;
			}

			if (viewReceiptOrganizer != null) {
				viewReceiptOrganizer.Dispose ();
				viewReceiptOrganizer = null;
			}

			if (viewScan != null) {
				viewScan.Dispose ();
				viewScan = null;
			}

			if (labelTrayTitle != null) {
				labelTrayTitle.Dispose ();
				labelTrayTitle = null;
			}
		}
	}
}
