/*
 * Main scanning window, which hosts one view at a time. ShowView replaces whatever the content
 * view holds with the given controller's view, resizes the window to fit it, and only then calls
 * the view's Show, so code in Show can reach the window. Clicking the close button is redirected
 * through DelegateClosing to OnTryingClose.
 */
using System;

using Foundation;
using AppKit;

using FastFotoCore.Ui;
using FastFotoCore.Ui.Model;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	[Register ("WindowScan")]
	public partial class WindowScan : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowScan (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowScan (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}

	[AttWindow("window_scan")]
	[Register ("WindowScanController")]
	public partial class WindowScanController : NSWindowController, IWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowScanController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowScanController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public WindowScanController () : base ("WindowScan")
		{
		}
		#endregion

		//strongly typed window accessor
		public new WindowScan Window {
			get {
				return (WindowScan)base.Window;
			}
		}

		#region override methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			this.Window.Title = "Mivolix FastFoto";
			this.Window.Delegate = new DelegateClosing(this);
		}

		#endregion

		#region properties & members
		private bool _isShown = false;
		public bool isShown
		{
			get 
			{
				return _isShown;
			}
		}
		#endregion

		#region IWindow implementation

		public void Show (params object[] windowParams)
		{
			if (!NSThread.Current.IsMainThread)
				{this.BeginInvokeOnMainThread(()=>{Show(windowParams);}); return;}

			// isShown turns false again only in the main-thread branch of Hide.
			_isShown = true;
			this.Window.MakeKeyAndOrderFront(this);
		}

		public void ShowView (IView view, params object[] viewParams)
		{
			if (!NSThread.Current.IsMainThread)
				{this.BeginInvokeOnMainThread(()=>{ShowView(view, viewParams);}); return;}

			// Views passed here must be NSViewController instances, or the cast throws.
			NSViewController viewController = (NSViewController)view;
			foreach (var v in this.Window.ContentView.Subviews)
				v.RemoveFromSuperview();
			// The window takes the incoming view's frame size, so switching views can resize the
			// window.
			Window.SetContentSize (viewController.View.Frame.Size);
			this.Window.ContentView.AddSubview (viewController.View);
			// Must follow AddSubview: the scanning view's OnShow reads this.Window, which is null
			// until the view is in a window.
			view.Show (viewParams);
		}

		public void Hide()
		{
			if (!NSThread.Current.IsMainThread)
				this.BeginInvokeOnMainThread(()=>{Hide();});
			else
			{
				_isShown = false;
				this.Window.Close();
			}
			// Sends ScanningFinished to the main app only when the window currently shows the
			// scan_name_file view.
			if (UiManager.instance.GetIsViewShownOnWindow ("scan_name_file", "window_scan"))
				FastFotoService.SendNotificationToFFMainApp (FastFotoService.FFAppNotificationType.ScanningFinished);
		}

		public void OnTryingClose ()
		{
			DelegateWindowScanClosing.OnTryCloseWindowScan();
		}
		#endregion
	}
}
