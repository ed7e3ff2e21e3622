/*
 * Controls the Google Drive sync-done page. ViewDidLoad keeps the first subview of the loaded root
 * view as the layout, or replaces it with the right-to-left copy when the configured language
 * reads right to left. View returns that first subview. Show ignores its parameters and only has
 * the view refresh and raise its window. OK hides "window_google_drive".
 */
using System;

using Foundation;
using AppKit;

using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;
using FastFotoCore.Config;

namespace FastFotoMac
{
    [Register("ViewGoogleDriveSyncDoneController")]
    public class ViewGoogleDriveSyncDoneController : NSViewController, IView
    {
        public ViewGoogleDriveSyncDoneController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewGoogleDriveSyncDoneController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public ViewGoogleDriveSyncDoneController() : base("ViewGoogleDriveSyncDone", NSBundle.MainBundle)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        new public ViewGoogleDriveSyncDone View
        {
            get { return (ViewGoogleDriveSyncDone)base.View.Subviews[0]; }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            if (ConfigManager.isRtoLLanguage)
            {
                // The standard layout is removed before the right-to-left one is added, so
                // Subviews[0] in View then finds the right-to-left copy.
                base.View.Subviews[0].RemoveFromSuperview();
                base.View.AddSubview(rToLView);
            }
        }

        public void Show(params object[] parameters)
        {
            View.OnShow();
        }

        /// <summary>
        /// Hides the Drive window by its registered name.
        /// </summary>
        [Action("onPushOK:")]
        void onPushOK(NSObject sender)
        {
            UiManager.instance.HideWindow("window_google_drive");
        }

        [Outlet]
        ViewGoogleDriveSyncDone rToLView
        {
            get;
            set;
        }

        [Outlet]
        ViewGoogleDriveSyncDone standardView
        {
            get;
            set;
        }

        void ReleaseDesignerOutlets()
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
