/*
 * Hosts ViewGoogleDriveUploadOldPhotos as the "google_drive_upload_photos" view, loaded from its
 * nib. ViewDidLoad swaps the standard layout for the right-to-left one when the configured
 * language needs it. The View getter reads the container's first subview, so it returns whichever
 * layout is in place. Show turns its parameters into the mode flag and passes it to OnShow.
 */
using System;
using AppKit;
using Foundation;
using FastFotoCore;
using Config = FastFotoCore.Config;
using Ui = FastFotoCore.Ui;

namespace FastFotoMac
{
    [Ui.AttView("google_drive_upload_photos")]
    [Register("ViewGoogleDriveUploadOldPhotosController")]
    public class ViewGoogleDriveUploadOldPhotosController : NSViewController, Ui.UiInterface.IView
    {
        public ViewGoogleDriveUploadOldPhotosController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewGoogleDriveUploadOldPhotosController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public ViewGoogleDriveUploadOldPhotosController() : base("ViewGoogleDriveUploadOldPhotos", NSBundle.MainBundle)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        public new ViewGoogleDriveUploadOldPhotos View
        {
            get
            {
                // The cast throws if the first subview is not the panel type, so the container
                // must hold the panel as its first subview.
                return (ViewGoogleDriveUploadOldPhotos)base.View.Subviews[0];
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            if (Config.ConfigManager.isRtoLLanguage)
            {
                // Removal comes before AddSubview because the View getter reads index 0, and an
                // added view goes to the end of the subview list.
                base.View.Subviews[0].RemoveFromSuperview();
                base.View.AddSubview(rToLView);
            }
        }

        public void Show(params Object[] parameters)
        {
            // With no parameters the existing-photos question flow is used. A first parameter must
            // be a boxed bool, or the cast throws.
            bool shouldUploadPreviouslyScannedPhotos = true;
            if (parameters.GetLength(0) > 0)
            {
                shouldUploadPreviouslyScannedPhotos = (bool)parameters[0];
            }

            View.OnShow(shouldUploadPreviouslyScannedPhotos);
        }

        [Outlet]
        ViewGoogleDriveUploadOldPhotos rToLView { get; set; }

        [Outlet]
        ViewGoogleDriveUploadOldPhotos standardView { get; set; }

        void ReleaseDesignerOutlets()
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
