using System;
using AppKit;
using Foundation;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [Register("ViewDropboxCopyFotoController")]
    [AttView("dropbox_copy_foto")]
    public class ViewDropboxCopyFotoController : NSViewController, IView
    {
        #region Constructors

        // Called when created from unmanaged code
        public ViewDropboxCopyFotoController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ViewDropboxCopyFotoController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public ViewDropboxCopyFotoController() : base("ViewDropboxCopyFoto", NSBundle.MainBundle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // empty
        }

        #endregion

        //strongly typed view accessor
        public new ViewDropboxCopyFoto View
        {
            get
            {
                return (ViewDropboxCopyFoto)base.View.Subviews[0];
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            if (FastFotoCore.Config.ConfigManager.isRtoLLanguage)
            {
                base.View.Subviews[0].RemoveFromSuperview();
                base.View.AddSubview(rToLView);
            }
        }

        /// <summary>
        /// With no parameter the question about the photos already scanned is asked first;
        /// otherwise parameters[0] must be a bool.
        /// </summary>
        public void Show(params object[] parameters)
        {
            bool shouldCopyPreviouslyScannedPhotos = true;
            if (parameters.Length > 0)
            {
                shouldCopyPreviouslyScannedPhotos = (bool)parameters[0];
            }

            View.OnShow(shouldCopyPreviouslyScannedPhotos);
        }

        [Outlet]
        private ViewDropboxCopyFoto rToLView { get; set; }

        [Outlet]
        private ViewDropboxCopyFoto standardView { get; set; }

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
