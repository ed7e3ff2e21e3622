/*
 * Defines a completion panel and its controller for the Dropbox flow. The view gives itself a
 * white layer background and fills in localized text when loaded from the nib. For right-to-left
 * languages the controller swaps its first subview for the rToLView outlet. Its View property
 * returns the first subview, so later OnShow calls go to whichever layout is in place. The OK
 * button closes the dialog's window through UiManager.
 */
using System;
using AppKit;
using Foundation;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Config;
using FastFotoCore.Localization;

namespace FastFotoMac.View.DropboxConfig
{
    [Register("ViewDropboxSyncDone")]
    public class ViewDropboxSyncDone : NSView
    {
        public ViewDropboxSyncDone (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ViewDropboxSyncDone (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// WantsLayer has to come first because the view has no backing layer until it is set,
			// and Layer would be null.
			WantsLayer = true;
			Layer.BackgroundColor = NSColor.White.CGColor;

			// Text is set once here, when the nib wakes, rather than on every show.
			SetupLocalization();
		}

		public void OnShow()
		{
			UpdateLocalization();
		}

        private void SetupLocalization()
		{
            descriptionTextField.StringValue = "dropbox_sync_done_success".ToLocalize();
			okButton.Title = "button_ok".ToLocalize();
		}

		private void UpdateLocalization()
		{
		}

		[Outlet]
		AppKit.NSTextField descriptionTextField { get; set; }

		[Outlet]
		BlueImageButton okButton { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (descriptionTextField != null) {
				descriptionTextField.Dispose ();
				descriptionTextField = null;
			}

			if (okButton != null) {
				okButton.Dispose ();
				okButton = null;
			}
		}
    }

    [Register ("ViewDropboxSyncDoneController")]
	public class ViewDropboxSyncDoneController : NSViewController,IView
    {
        public ViewDropboxSyncDoneController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ViewDropboxSyncDoneController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public ViewDropboxSyncDoneController () : base ("ViewDropboxSyncDone", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

        /// <summary>
        /// Returns the root view's first subview, not the root view. The cast fails if that subview
        /// is not a ViewDropboxSyncDone.
        /// </summary>
        new public ViewDropboxSyncDone View{
            get{
                return (ViewDropboxSyncDone)base.View.Subviews[0];
            }
        }

        public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			// AddSubview appends at the end. View therefore finds rToLView at index 0 only when no
			// other subviews remain after the removal.
			if (ConfigManager.isRtoLLanguage)
			{
                base.View.Subviews[0].RemoveFromSuperview();
                base.View.AddSubview(rToLView);
			}
		}

		public void Show(params object[] parameters)
		{
			View.OnShow();
		}

		// ***** Action Event *****
		#region Action Event

		[Action("OnClickOkButton:")]
		private void OnClickOkButton(Foundation.NSObject sender)
		{
			// Closes the window UiManager knows as "window_dropbox", which hosts this panel.
			UiManager.instance.HideWindow("window_dropbox");
		}
		#endregion

		[Outlet]
		ViewDropboxSyncDone rToLView { get; set; }

		[Outlet]
		ViewDropboxSyncDone standardView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// Both layout variants are outlets, so both are released here, even the one detached
			// in ViewDidLoad.
			if (rToLView != null) {
				rToLView.Dispose ();
				rToLView = null;
			}

			if (standardView != null) {
				standardView.Dispose ();
				standardView = null;
			}
		}
    }
}
