using System;
using System.IO;
using AppKit;
using Foundation;
using FastFotoCore.Config;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Utils;

namespace FastFotoMac
{
    /// <summary>
    /// The last setup view after the Google Drive sign-in. OK offers to upload the photos already
    /// in the save folder when photos are uploaded automatically; otherwise it closes the window.
    /// </summary>
    [Register("ViewGoogleDriveIsSetupController")]
    [AttView("google_drive_is_setup")]
    public class ViewGoogleDriveIsSetupController : NSViewController, IView
    {
        public ViewGoogleDriveIsSetupController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ViewGoogleDriveIsSetupController(NSCoder coder) : base(coder)
        {
        }

        public ViewGoogleDriveIsSetupController() : base("ViewGoogleDriveIsSetup", NSBundle.MainBundle)
        {
        }

        public new ViewGoogleDriveIsSetup View
        {
            get
            {
                // This returns whichever layout ViewDidLoad left as the first subview, standard or
                // right-to-left.
                return (ViewGoogleDriveIsSetup)base.View.Subviews[0];
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            if (ConfigManager.isRtoLLanguage)
            {
                // The standard layout is removed first so that the right-to-left one becomes
                // Subviews[0], which View reads.
                base.View.Subviews[0].RemoveFromSuperview();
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
            // The upload offer needs all three: automatic import on, the save folder present, and
            // at least one image in it. Images are only counted once the folder is known to exist.
            if (ConfigManager.shouldImportAutomaticallyGoogleDrive
                && Directory.Exists(ConfigManager.rootPathToSavePhoto)
                && FileUtility.GetImagesCountInFolder(ConfigManager.rootPathToSavePhoto) > 0)
            {
                UiManager.instance.ShowView("google_drive_upload_photos", "window_google_drive", true);
            }
            else
            {
                UiManager.instance.HideWindow("window_google_drive");
            }
        }

        [Outlet]
        private ViewGoogleDriveIsSetup rToLView { get; set; }

        [Outlet]
        private ViewGoogleDriveIsSetup standardView { get; set; }
    }
}
