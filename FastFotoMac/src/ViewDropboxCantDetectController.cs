/*
 * Controller registered under the view key "dropbox_cant_detect" that hosts ViewDropboxCantDetect.
 * The nib provides two outlets, standardView and rToLView, and ViewDidLoad swaps in the
 * right-to-left one when the configured language needs it. The View accessor always returns the
 * root view's first subview, so it sees whichever view is in place. Both buttons end by hiding the
 * Dropbox window through the configurator.
 */
using System;
using System.Diagnostics;
using AppKit;
using Foundation;
using FastFotoCore.Dropbox;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [Register("ViewDropboxCantDetectController")]
    [AttView("dropbox_cant_detect")]
    public class ViewDropboxCantDetectController : NSViewController, IView
    {
        #region Constructors

        // Called when created from unmanaged code
        public ViewDropboxCantDetectController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ViewDropboxCantDetectController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public ViewDropboxCantDetectController() : base("ViewDropboxCantDetect", NSBundle.MainBundle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // empty
        }

        #endregion

        //strongly typed view accessor
        public new ViewDropboxCantDetect View
        {
            get
            {
                // The cast relies on a ViewDropboxCantDetect sitting at index 0 of the root view.
                return (ViewDropboxCantDetect)base.View.Subviews[0];
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            if (FastFotoCore.Config.ConfigManager.isRtoLLanguage)
            {
                // The current view is removed before rToLView is added, so rToLView becomes
                // Subviews[0], which View then returns.
                base.View.Subviews[0].RemoveFromSuperview();
                base.View.AddSubview(rToLView);
            }
        }

        public void Show(params object[] parameters)
        {
            View.OnShow();
        }

        [Action("OnClickCancel:")]
        private void OnClickCancel(NSObject sender)
        {
            DropboxManager.dropboxConfigurator.HideDropboxWindow();
        }

        [Action("OnClickGotoDropbox:")]
        private void OnClickGotoDropbox(NSObject sender)
        {
            // Passes the Dropbox install page address to the macOS open command, which opens it
            // with the default handler, and then hides the Dropbox window.
            Process.Start("open", "https://www.dropbox.com/install");
            DropboxManager.dropboxConfigurator.HideDropboxWindow();
        }

        [Outlet]
        private ViewDropboxCantDetect rToLView { get; set; }

        [Outlet]
        private ViewDropboxCantDetect standardView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (rToLView != null)
            {
                rToLView.Dispose();
                rToLView = null;
            }
            if (standardView != null)
            {
                standardView.Dispose();
                standardView = null;
            }
        }
    }
}
