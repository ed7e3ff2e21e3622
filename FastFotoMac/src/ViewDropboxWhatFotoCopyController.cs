/*
 * Controller registered under the view key "dropbox_what_foto_copy" that hosts
 * ViewDropboxWhatFotoCopy, choosing the standard or right-to-left view from its nib in
 * ViewDidLoad. Show passes its parameters unchanged to the view's OnShow, which needs a bool as
 * the first one.
 */
using System;
using AppKit;
using Foundation;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [Register("ViewDropboxWhatFotoCopyController")]
    [AttView("dropbox_what_foto_copy")]
    public class ViewDropboxWhatFotoCopyController : NSViewController, IView
    {
        #region Constructors

        // Called when created from unmanaged code
        public ViewDropboxWhatFotoCopyController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ViewDropboxWhatFotoCopyController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public ViewDropboxWhatFotoCopyController() : base("ViewDropboxWhatFotoCopy", NSBundle.MainBundle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // empty
        }

        #endregion

        //strongly typed view accessor
        public new ViewDropboxWhatFotoCopy View
        {
            get
            {
                // Reads index 0, so it depends on ViewDidLoad removing the old view before adding
                // the new one.
                return (ViewDropboxWhatFotoCopy)base.View.Subviews[0];
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            if (FastFotoCore.Config.ConfigManager.isRtoLLanguage)
            {
                base.View.Subviews[0].RemoveFromSuperview();
                // The root view takes the right-to-left view's size before that view is added.
                // WindowDropboxController later sizes the window from this root view's frame.
                base.View.SetFrameSize(rToLView.Frame.Size);
                base.View.AddSubview(rToLView);
            }
        }

        public void Show(params object[] parameters)
        {
            View.OnShow(parameters);
        }

        [Outlet]
        private ViewDropboxWhatFotoCopy rToLView { get; set; }

        [Outlet]
        private ViewDropboxWhatFotoCopy standardView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (standardView != null)
            {
                standardView.Dispose();
                standardView = null;
            }
            if (rToLView != null)
            {
                rToLView.Dispose();
                rToLView = null;
            }
        }
    }
}
