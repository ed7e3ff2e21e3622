/*
 * Hosts ViewGoogleDriveWhatPhotoCopy as the "google_drive_what_photo_copy" view, loaded from its
 * nib, in the same way as the upload controller. View returns the container's first subview, and
 * ViewDidLoad replaces it with the right-to-left layout when the language needs it. Show forwards
 * its parameters unchanged to that view's OnShow.
 */
using System;
using AppKit;
using Foundation;
using FastFotoCore;
using Config = FastFotoCore.Config;
using Ui = FastFotoCore.Ui;

namespace FastFotoMac
{
    [Ui.AttView("google_drive_what_photo_copy")]
    [Register("ViewGoogleDriveWhatPhotoCopyController")]
    public class ViewGoogleDriveWhatPhotoCopyController : NSViewController, Ui.UiInterface.IView
    {
        public ViewGoogleDriveWhatPhotoCopyController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewGoogleDriveWhatPhotoCopyController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public ViewGoogleDriveWhatPhotoCopyController() : base("ViewGoogleDriveWhatPhotoCopy", NSBundle.MainBundle)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        public new ViewGoogleDriveWhatPhotoCopy View
        {
            get
            {
                return (ViewGoogleDriveWhatPhotoCopy)base.View.Subviews[0];
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            if (Config.ConfigManager.isRtoLLanguage)
            {
                base.View.Subviews[0].RemoveFromSuperview();
                // The container takes the right-to-left layout's size first, because
                // WindowGoogleDriveSetupController.ShowView sizes the window from this
                // controller's view frame, so the window fits the replacement layout.
                base.View.SetFrameSize(rToLView.Frame.Size);
                base.View.AddSubview(rToLView);
            }
        }

        public void Show(params Object[] parameters)
        {
            View.OnShow(parameters);
        }

        [Outlet]
        ViewGoogleDriveWhatPhotoCopy rToLView { get; set; }

        [Outlet]
        ViewGoogleDriveWhatPhotoCopy standardView { get; set; }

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
