/*
 * Hosts the Facebook share pages in one modal window. Show, ShowView and Hide each post themselves
 * to the main thread when called from another thread. Show sets the window title and runs the
 * window modally. ShowView empties the content view, sizes the window to the page's view, adds
 * that view, then calls the page's Show. Hide closes the window and ends the modal session.
 */
using System;

using Foundation;
using AppKit;

using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;
using FastFotoCore.Localization;
using FastFotoCore.Config;

namespace FastFotoMac
{
	[Register("WindowFacebookShareController"), AttWindow("window_facebook_share")]
	public class WindowFacebookShareController : NSWindowController, IWindow
	{
		public WindowFacebookShareController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public WindowFacebookShareController(NSCoder coder) : base(coder)
		{
		}

		public WindowFacebookShareController() : base("WindowFacebookShare")
		{
		}

		new public WindowFacebookShare Window
		{
			get { return (WindowFacebookShare)base.Window; }
		}

		public void Show(params object[] windowParams)
		{
			if (!NSThread.Current.IsMainThread)
				BeginInvokeOnMainThread(() => { Show(windowParams); });
			else
			{
				Window.Title = LocalizationManager.GetLocalizedString("facebook_window_title");
				// RunModalForWindow does not return until StopModal is called, which Hide does.
				NSApplication.SharedApplication.RunModalForWindow(Window);
			}
		}

		public void ShowView(IView view, params object[] viewParams)
		{
			if (!NSThread.Current.IsMainThread)
				BeginInvokeOnMainThread(() => { ShowView(view, viewParams); });
			else
			{
				NSViewController viewController = view as NSViewController;

				NSView[] subViews = Window.ContentView.Subviews;
				foreach (NSView subView in subViews)
					subView.RemoveFromSuperview();

				Window.SetContentSize(viewController.View.Frame.Size);
				Window.ContentView.AddSubview(viewController.View);

				// The page's Show runs after its view is attached, so a page can reach its window
				// from OnShow.
				view.Show(viewParams);
			}
		}

		public void Hide()
		{
			if (!NSThread.Current.IsMainThread)
				BeginInvokeOnMainThread(() => { Hide(); });
			else
			{
				Window.Close();
				NSApplication.SharedApplication.StopModal();
			}
		}

		public void OnTryingClose()
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
