using Foundation;

namespace FastFotoMac
{
	partial class WindowDialogDisableCloudService
	{
		[Outlet]
		AppKit.NSButton buttonCancel { get; set; }

		[Outlet]
		AppKit.NSButton buttonDisable { get; set; }

		[Outlet]
		AppKit.NSTextField labelDescriptionDisable { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (buttonDisable != null) {
				buttonDisable.Dispose ();
				buttonDisable = null;
			}

			if (buttonCancel != null) {
				buttonCancel.Dispose ();
				buttonCancel = null;
			}

			if (labelDescriptionDisable != null) {
				labelDescriptionDisable.Dispose ();
				labelDescriptionDisable = null;
			}
		}
	}
}
