/*
 * Controller registered under the view key "dropbox_is_setup" that hosts ViewDropboxIsSetup and
 * picks its standard or right-to-left view in ViewDidLoad. The View accessor returns the root
 * view's first subview, which after that swap is the view in use, and Show forwards to that view's
 * OnShow. OK passes control to the Dropbox configurator's check of previously scanned photos; it
 * does not close the window here.
 */
using System;
using AppKit;
using Foundation;
using FastFotoCore.Dropbox;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [Register("ViewDropboxIsSetupController")]
    [AttView("dropbox_is_setup")]
    public class ViewDropboxIsSetupController : NSViewController, IView
    {
        #region Constructors

        // Called when created from unmanaged code
        public ViewDropboxIsSetupController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ViewDropboxIsSetupController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public ViewDropboxIsSetupController() : base("ViewDropboxIsSetup", NSBundle.MainBundle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // empty
        }

        #endregion

        //strongly typed view accessor
        public new ViewDropboxIsSetup View
        {
            get
            {
                return (ViewDropboxIsSetup)base.View.Subviews[0];
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            if (FastFotoCore.Config.ConfigManager.isRtoLLanguage)
            {
                base.View.Subviews[0].RemoveFromSuperview();
                // The root view keeps its nib size here; only ViewDropboxWhatFotoCopyController
                // resizes the root view to fit the right-to-left view.
                base.View.AddSubview(rToLView);
            }
        }

        public void Show(params object[] parameters)
        {
            View.OnShow();
        }

        [Action("OnClickOk:")]
        private void OnClickOk(NSObject sender)
        {
            DropboxManager.dropboxConfigurator.CheckPrevioslyScannedFoto();
        }

        [Outlet]
        private ViewDropboxIsSetup rToLView { get; set; }

        [Outlet]
        private ViewDropboxIsSetup standardView { get; set; }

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
