using Foundation;

namespace FastFotoMac
{
	partial class WindowDownloadSoftwareUpdater
	{
		[Outlet]
		AppKit.NSButton labelCancel { get; set; }

		[Outlet]
		AppKit.NSButton labelNext { get; set; }

		[Outlet]
		AppKit.NSTextField labelText { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (labelNext != null) {
				labelNext.Dispose ();
				labelNext = null;
			}

			if (labelText != null) {
				labelText.Dispose ();
				labelText = null;
			}

			if (labelCancel != null) {
				labelCancel.Dispose ();
				labelCancel = null;
			}
		}
	}
}
