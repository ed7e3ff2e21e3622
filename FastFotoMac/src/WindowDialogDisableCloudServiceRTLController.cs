using System;

using AppKit;
using Foundation;
using FastFotoCore.Ui;
using FastFotoCore;
using UiInterface = FastFotoCore.Ui.UiInterface;
namespace FastFotoMac
{
	[AttWindow ("window_disable_cloud_service_rtl")]
	[Register ("WindowDialogDisableCloudServiceRTLController")]
	public class WindowDialogDisableCloudServiceRTLController : NSWindowController, UiInterface.IWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowDialogDisableCloudServiceRTLController(IntPtr handle) : base (handle)
		{

		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDialogDisableCloudServiceRTLController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public WindowDialogDisableCloudServiceRTLController () : base ("WindowDialogDisableCloudServiceRTL")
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
		/// White layer background is set after load, when ContentView exists.
		/// </summary>
		public override void WindowDidLoad ()
		{
			base.WindowDidLoad ();

			this.Window.ContentView.WantsLayer = true;
			this.Window.ContentView.Layer.BackgroundColor = NSColor.White.CGColor;

			// Ends the modal loop however the window is closed.
			Window.WillClose += (sender, e) => {

				Log.Debug("modal","Stop modal for WindowDisableCloudServiceRTL");
				NSApplication.SharedApplication.StopModal();
			};


		}

		#region IWindow implementation

		#pragma warning disable 67
		public void Show(params object[] windowParams){
			if (!NSThread.Current.IsMainThread) {
				// Re-posted to the main thread, so when called from elsewhere this returns before
				// the dialog closes.
				BeginInvokeOnMainThread(() => { Show(windowParams); });
				return;
			}
			// windowParams[0] must be the service name string; OnShow fills the window for it
			// before it is shown.
			string whichService = (string)windowParams [0];
			Window.OnShow (whichService);
			Window.MakeKeyAndOrderFront (this);

			Log.Debug("modal","Starting modal for WindowDisableCloudServiceRTL");
			NSApplication.SharedApplication.RunModalForWindow (Window);

		}
		#pragma warning restore 67

		#pragma warning disable 67
		public void ShowView(UiInterface.IView view, params object[] viewParams)
		{
			throw new NotSupportedException ();
		}
		#pragma warning restore 67

		public void Hide() {
			if (!NSThread.Current.IsMainThread) {
				BeginInvokeOnMainThread(() => { Hide(); });
				return;
			}

			Window.Close ();
			Log.Debug("modal","Stop modal for WindowDisableCloudServiceRTL");
			NSApplication.SharedApplication.StopModal ();
		}

		public void OnTryingClose() {}

		#endregion
	}
}
