using Foundation;

namespace FastFotoMac
{
	partial class WindowDownloadFirmwareUpdater
	{
		[Outlet]
		AppKit.NSButton labelCancel { get; set; }

		[Outlet]
		AppKit.NSButton labelNext { get; set; }

		[Outlet]
		AppKit.NSTextField labelText { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (labelCancel != null) {
				labelCancel.Dispose ();
				labelCancel = null;
			}

			if (labelNext != null) {
				labelNext.Dispose ();
				labelNext = null;
			}

			if (labelText != null) {
				labelText.Dispose ();
				labelText = null;
			}
		}
	}
}
