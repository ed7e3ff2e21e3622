using Foundation;

namespace FastFotoMac
{
	partial class WindowDialogCancelController
	{
		[Outlet]
		AppKit.NSButton buttonCancel { get; set; }

		[Outlet]
		AppKit.NSButton buttonYes { get; set; }

		[Outlet]
		AppKit.NSTextField labelQuestion { get; set; }

		[Action ("onClickCancel:")]
		partial void onClickCancel (Foundation.NSObject sender);

		[Action ("onClickYes:")]
		partial void onClickYes (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (labelQuestion != null) {
				labelQuestion.Dispose ();
				labelQuestion = null;
			}

			if (buttonYes != null) {
				buttonYes.Dispose ();
				buttonYes = null;
			}

			if (buttonCancel != null) {
				buttonCancel.Dispose ();
				buttonCancel = null;
			}
		}
	}
}
