/*
 * Controller that shows the disable-cloud-service dialog as an application-modal window. Show and
 * Hide repost themselves to the main thread when called from another thread. In that case Show
 * returns at once and the modal loop starts later. Show passes its first parameter, the service
 * id, to the window and then blocks in RunModalForWindow. The loop ends through Hide or through
 * the WillClose handler set in WindowDidLoad.
 */
using System;
using Foundation;
using AppKit;
using FastFotoCore;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;

namespace FastFotoMac
{
	[AttWindow("window_disable_cloud_service")]
	[Register ("WindowDialogDisableCloudServiceController")]
	public class WindowDialogDisableCloudServiceController : NSWindowController, IWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowDialogDisableCloudServiceController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDialogDisableCloudServiceController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public WindowDialogDisableCloudServiceController () : base ("WindowDialogDisableCloudService")
		{
		}

		#endregion

		//strongly typed window accessor
		public new WindowDialogDisableCloudService Window {
			get {
				return (WindowDialogDisableCloudService)base.Window;
			}
		}

		/// <summary>
		/// baseWindowDidLoad – (void)windowDidLoad;
		/// </summary>
		public override void WindowDidLoad ()
		{
			// The base call comes first so the window is loaded before its content view is
			// changed.
			base.WindowDidLoad ();

			// The content view needs a layer before a background color can be set on it.
			Window.ContentView.WantsLayer = true; 
			Window.ContentView.Layer.BackgroundColor = NSColor.White.CGColor;

			// Closing by any other route, such as the title bar, still ends the modal loop, so the
			// app does not stay blocked.
			Window.WillClose += (object sender , EventArgs e) => {
				Log.Debug("modal", "Stop modal for WindowDisableCloudService");
				NSApplication.SharedApplication.StopModal();
			};
		}

		public void Show(params object[] windowParams)
		{
			if (!NSThread.Current.IsMainThread)
			{
				BeginInvokeOnMainThread(delegate
				{
					Show(windowParams);
				});

				return;
			}

			// The first parameter must be a string: no parameters throws an index error, and
			// another type throws a cast error.
			string cloudServiceId = (string)windowParams[0];

			Window.OnShow(cloudServiceId);
			Window.MakeKeyAndOrderFront(this);

			Log.Debug("modal", "Starting modal for WindowDisableCloudService");

			// Blocks here until StopModal is called.
			NSApplication.SharedApplication.RunModalForWindow(Window);
		}

		public void ShowView(IView view, params object[] viewParams)
		{
			throw new NotSupportedException();
		}

		public void Hide()
		{
			if (!NSThread.Current.IsMainThread)
			{
				BeginInvokeOnMainThread(delegate
				{
					Hide();
				});

				return;
			}

			// Closing also fires the WillClose handler attached in WindowDidLoad.
			Window.Close();
			Log.Debug("modal", "Stop modal for WindowDisableCloudService");
			NSApplication.SharedApplication.StopModal();
		}

		public void OnTryingClose()
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
