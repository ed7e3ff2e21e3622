/*
 * Supplies the modal window of the add-date dialog, registered as "window_add_date_tag". Show and
 * ShowView send themselves to the main thread when called from another thread. ShowView replaces
 * the content with the given view, sizes the window to it and calls the view's Show. Show runs the
 * window modally, and Hide closes it and ends the modal loop.
 */
using System;

using AppKit;
using Foundation;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac.Window
{
	[Register ("WindowAddDateTag")]
	public class WindowAddDateTag : NSWindow
	{
		public WindowAddDateTag (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WindowAddDateTag (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

		}
	}

	[AttWindow ("window_add_date_tag")]
	[Register ("WindowAddDateTagController")]
	public class WindowAddDateTagController : NSWindowController, IWindow
	{
		public WindowAddDateTagController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WindowAddDateTagController (NSCoder coder) : base (coder)
		{
		}

		public WindowAddDateTagController () : base ("WindowAddDateTag")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		new public WindowAddDateTag Window {
			get {
				return (WindowAddDateTag)base.Window;
			}
		}

		public void Show (params object [] windowParams)
		{
			// Posts the same call to the main thread and returns at once, so callers on other
			// threads do not wait for it.
			if (! NSThread.Current.IsMainThread) {
				BeginInvokeOnMainThread (() => {
					Show (windowParams);
				});
				return;
			}

			// Does not return until StopModal is called, which Hide does.
			NSApplication.SharedApplication.RunModalForWindow (Window);
		}

		public void ShowView (IView view, params object [] viewParams)
		{
			if (! NSThread.Current.IsMainThread) {
				BeginInvokeOnMainThread (() => {
					ShowView (view, viewParams);
				});
				return;
			}

			// The view must be an NSViewController; otherwise this is null and the next access
			// throws.
			NSViewController viewController = view as NSViewController;

			foreach (NSView subview in Window.ContentView.Subviews) {
				subview.RemoveFromSuperview ();
			}

			// The window is resized to the view's frame before the view is added.
			Window.SetContentSize (viewController.View.Frame.Size);
			Window.ContentView.AddSubview (viewController.View);
			view.Show (viewParams);
		}

		public void Hide ()
		{
			Close ();

			// Ends the modal session started in Show, so RunModalForWindow returns.
			NSApplication.SharedApplication.StopModal ();
		}

		public void OnTryingClose ()
		{
		}
	}
}
