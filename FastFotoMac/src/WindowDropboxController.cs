/*
 * Window controller registered as "window_dropbox" that runs the Dropbox window modally and swaps
 * its content. Each public method first re-posts itself to the main thread when called from
 * another thread. ShowView empties the content view, resizes the window to the controller's root
 * view and adds that view before calling the view's Show, so the view is already in the window
 * when it sets the window title.
 */
using System;
using AppKit;
using Foundation;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [Register("WindowDropboxController")]
    [AttWindow("window_dropbox")]
    public class WindowDropboxController : NSWindowController, FastFotoCore.Ui.UiInterface.IWindow
    {
        #region Constructors

        // Called when created from unmanaged code
        public WindowDropboxController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public WindowDropboxController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public WindowDropboxController() : base("WindowDropbox")
        {
        }

        #endregion

        //strongly typed window accessor
        public new WindowDropbox Window
        {
            get
            {
                return (WindowDropbox)base.Window;
            }
        }

        public void Show(params object[] windowParams)
        {
            if (!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(() => { Show(windowParams); });
                return;
            }
            Window.DisplayIfNeeded();
            // RunModalForWindow blocks here until Hide calls StopModal.
            NSApplication.SharedApplication.RunModalForWindow(Window);
        }

        public void ShowView(IView view, params object[] viewParams)
        {
            if (!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(() => { ShowView(view, viewParams); });
                return;
            }
            NSViewController viewController = view as NSViewController;

            foreach (NSView subView in Window.ContentView.Subviews)
            {
                subView.RemoveFromSuperview();
            }
            // The size comes from the controller's root view, because viewController is typed as
            // NSViewController; the typed View accessors, which return the inner subview, are not
            // used here.
            Window.SetContentSize(viewController.View.Frame.Size);
            Window.ContentView.AddSubview(viewController.View);
            view.Show(viewParams);
        }

        public void Hide()
        {
            if (!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(() => { Hide(); });
                return;
            }

            // The window is closed first, and then the modal session that Show started is ended.
            Window.Close();
            NSApplication.SharedApplication.StopModal();
        }

        public void OnTryingClose()
        {
            // empty
        }
    }
}
