/*
 * Controls the modal "window_google_drive" window in which the Google Drive views appear. Show
 * starts an application-modal loop for the window. ShowView replaces the content with a view
 * controller's view and then calls that view's Show. Hide closes the window and stops the modal
 * loop. Each of the three re-posts itself to the main thread when called from another thread and
 * returns at once.
 */
using System;
using Foundation;
using AppKit;
using FastFotoCore;
using Ui = FastFotoCore.Ui;

namespace FastFotoMac
{
    [Ui.AttWindow("window_google_drive")]
    [Register("WindowGoogleDriveSetupController")]
    public class WindowGoogleDriveSetupController : NSWindowController, Ui.UiInterface.IWindow
    {
        public WindowGoogleDriveSetupController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public WindowGoogleDriveSetupController(NSCoder coder) : base(coder)
        {
        }

        public WindowGoogleDriveSetupController() : base("WindowGoogleDriveSetup")
        {
        }

        public new WindowGoogleDriveSetup Window
        {
            get
            {
                return (WindowGoogleDriveSetup)base.Window;
            }
        }

        public void Show(params Object[] windowParams)
        {
            if (!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(() =>
                {
                    Show(windowParams);
                });
                return;
            }
            Log.Debug("modal", "Starting modal for WindowGoogleDriveSetup");
            Window.DisplayIfNeeded();
            // RunModalForWindow does not return until StopModal is called, which Hide does after
            // closing the window.
            NSApplication.SharedApplication.RunModalForWindow(Window);
        }

        public void ShowView(Ui.UiInterface.IView view, params Object[] viewParams)
        {
            if (!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(() =>
                {
                    ShowView(view, viewParams);
                });
                return;
            }
            // view must be an NSViewController; otherwise ctrlView is null and the lines below
            // throw.
            var ctrlView = view as NSViewController;

            // Every current subview is removed, so only one view shows in the window at a time.
            foreach (NSView subview in Window.ContentView.Subviews)
            {
                subview.RemoveFromSuperview();
            }

            Window.SetContentSize(ctrlView.View.Frame.Size);
            Window.ContentView.AddSubview(ctrlView.View);

            // Show runs after the view is in the window, because the views' OnShow sets
            // Window.Title, which needs the view attached.
            view.Show(viewParams);
        }

        public void Hide()
        {
            if (!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(() =>
                {
                    Hide();
                });
                return;
            }
            Window.Close();
            Log.Debug("modal", "Stop modal for WindowGoogleDriveSetup");
            NSApplication.SharedApplication.StopModal();
        }

        public void OnTryingClose()
        {
            //close window only using UI buttons
        }
    }
}
