/*
 * Controller that runs the firmware-updater window modally. Show ignores its parameters, localizes
 * the window through OnShow, brings it to the front and blocks in RunModalForWindow. Hide only
 * closes the window. The WillClose handler attached in AwakeFromNib is what ends the modal loop,
 * so Hide, OnTryingClose and the window's own buttons all return control. Show and Hide repost to
 * the main thread when called from another thread.
 */
using System;
using Foundation;
using AppKit;

using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;

namespace FastFotoMac
{
	[AttWindow("window_download_firmware_updater")]
	[Register ("WindowDownloadFirmwareUpdaterController")]
	public class WindowDownloadFirmwareUpdaterController : NSWindowController, IWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowDownloadFirmwareUpdaterController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDownloadFirmwareUpdaterController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public WindowDownloadFirmwareUpdaterController () : base ("WindowDownloadFirmwareUpdater")
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// This handler is the only place the modal session stops; without it, closing would
			// leave the app modal.
			Window.WillClose += (object sender , EventArgs e) => {
				NSApplication.SharedApplication.StopModal();
			};
		}

		//strongly typed window accessor
		public new WindowDownloadFirmwareUpdater Window {
			get {
				return (WindowDownloadFirmwareUpdater)base.Window;
			}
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

			Window.OnShow();
			Window.MakeKeyAndOrderFront(this);
			// Blocks until the window closes and WillClose stops the modal loop.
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

			Window.Close();
		}

		public void OnTryingClose()
		{
			// A close attempt simply hides the window.
			Hide();
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
