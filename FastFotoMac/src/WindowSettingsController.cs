/*
 * Controller for the settings window, run as a modal window. Show passes an optional initial tab
 * name to the window and blocks in a modal loop. Close attempts go through a delegate to
 * OnTryingClose, which either hides the window or, when the configuration is marked changed, hands
 * over to the cancel-settings confirmation dialog.
 */
using System;

using Foundation;
using AppKit;

using FastFotoCore;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Config;

namespace FastFotoMac
{
	[AttWindow("window_settings")]
	[Register ("WindowSettingsController")]
	public partial class WindowSettingsController : NSWindowController, IWindow
	{
		private const string LOG_TAG = "modal";

		#region Constructors

		// Called when created from unmanaged code
		public WindowSettingsController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowSettingsController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public WindowSettingsController () : base ("WindowSettings")
		{
		}
		#endregion

		#region override methods
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			this.Window.Delegate = new DelegateClosingSettings(this);
		}
		#endregion

		public new WindowSettings Window {
			get {
				return (WindowSettings)base.Window;
			}
		}

		#region IWindow implementation

		public void Show (params object[] windowParams)
		{
			if (!NSThread.Current.IsMainThread)
				{this.BeginInvokeOnMainThread(()=>{Show(windowParams);}); return;}

			// The tab name is optional; with no parameters an empty name is passed.
			string initialTabName = windowParams.Length > 0 ? (string)windowParams [0] : string.Empty;
			this.Window.OnShow (initialTabName);
			this.Window.MakeKeyAndOrderFront(this);
			Log.Debug (LOG_TAG, "Starting modal for WindowSettings");
			// Does not return until the modal loop is stopped.
			NSApplication.SharedApplication.RunModalForWindow (this.Window);
		}

		public void ShowView (IView view, params object[] viewParams)
		{
			throw new NotSupportedException ();
		}

		public void Hide()
		{
			if (!NSThread.Current.IsMainThread)
				{this.BeginInvokeOnMainThread(()=>{Hide();}); return;}

			this.Window.OnHide();
			this.Close();
		}

		public void OnTryingClose ()
		{
			if (ConfigManager.isConfigChanged == true)
			{
				Log.Debug (LOG_TAG, "Stop modal for WindowSettings in OnTryingClose because config is changed");
				// The settings modal loop is stopped first so the confirmation dialog can start
				// its own; that dialog's buttons then roll back or keep the changes and hide this
				// window.
				NSApplication.SharedApplication.StopModal();
				UiManager.instance.ShowWindow("window_cancel", DialogCancelType.CancelSettingsChanges);
			}
			else
			{
				UiManager.instance.HideWindow("window_settings");
			}
		}
		#endregion
	}
}
