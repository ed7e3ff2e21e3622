/*
 * Controls the setup window registered as window_setup, into which setup views are swapped one at
 * a time. Show, ShowView and Hide each re-post themselves to the main thread when called from
 * another thread, so calls from timer threads end up on the main thread. ShowView clears the
 * content view, sizes the window to the new view, adds it, and only then calls its Show.
 * OnTryingClose decides what closing means. Before the congratulations view it opens a cancel
 * dialog. Afterwards it hides the window and opens the main window unless the scan window is
 * showing.
 */
using System;
using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using FastFotoCore.Localization;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	[Register("WindowSetupController")]
	[AttWindow("window_setup")]
    public class WindowSetupController : NSWindowController, IWindow
    {
        #region Constructors
        public WindowSetupController(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public WindowSetupController (NSCoder coder) : base (coder)
        {
        }
        
        // Call to load from the XIB/NIB file
        public WindowSetupController () : base ("WindowSetup")
        {
        }
        #endregion

        /// <summary>
        /// Window load handler
        /// </summary>
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            Window.Title = LocalizationManager.GetLocalizedString("header_window_setup");
            Window.Delegate = new DelegateClosing(this);
        }

        //strongly typed window accessor
        public new WindowSetup Window {
            get {
                return (WindowSetup)base.Window;
            }
        }

        //
        //  Interface
        //
        public void Show(params object[] windowParams)
        {
            if(!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(() => Show(windowParams));
                return;
            }
            
            Window.MakeKeyAndOrderFront (this);
            Window.OrderFront(this);  
            // Activates the app so the window comes to the front even while another app is active.
            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
        }

        public void ShowView(IView view, params object[] viewParams)
        {
            if (!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(() => ShowView(view, viewParams));
                return;
            }

            // Every IView passed here must be an NSViewController, or this cast throws.
            NSViewController vc = (NSViewController) view;
            // Removes whatever view was shown before, so the window holds one setup view at a
            // time.
            foreach (NSView subView in Window.ContentView.Subviews)
                subView.RemoveFromSuperview();

            Window.SetContentSize(vc.View.Frame.Size);
            Window.ContentView.AddSubview(vc.View);
            
            // Show runs after the view is attached, so the view's OnShow can already reach its
            // Window.
            view.Show(viewParams);
        }
        
        public new void Hide() 
        {
            if (!NSThread.Current.IsMainThread)
            {
                BeginInvokeOnMainThread(Hide);
                return;
            }
            Window.Close();
        }

        public void OnTryingClose()
        {
            // Closing before the congratulations view counts as cancelling setup and asks for
            // confirmation.
            if (!UiManager.instance.GetIsViewShownOnWindow("congratulations", "window_setup"))
                UiManager.instance.ShowWindow("window_cancel", DialogCancelType.CancelSetup);
            else
            {
                Hide();
                WindowScanController windowScan = UiManager.instance.GetWindow("window_scan") as WindowScanController;
                if (!windowScan.isShown)
                    UiManager.instance.ShowWindow("window_main");
            }

        }
    }

}
