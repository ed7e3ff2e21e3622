/*
 * Controller that presents the software-updater window as an application-modal window. Show takes
 * no parameters, localizes the window through OnShow and then blocks in RunModalForWindow. Hide
 * just closes the window. Every close, from Hide, OnTryingClose or the window's buttons, triggers
 * the WillClose handler from AwakeFromNib, which stops the modal loop. When called from another
 * thread, Show and Hide repost themselves to the main thread and return at once.
 */
using System;
using Foundation;
using AppKit;

using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;

namespace FastFotoMac
{
	[AttWindow("window_download_software_updater")]
	[Register ("WindowDownloadSoftwareUpdaterController")]
	public class WindowDownloadSoftwareUpdaterController : NSWindowController, IWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowDownloadSoftwareUpdaterController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDownloadSoftwareUpdaterController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public WindowDownloadSoftwareUpdaterController () : base ("WindowDownloadSoftwareUpdater")
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Stopping the modal session here covers every close path; Hide does not stop it
			// itself.
			Window.WillClose += (object sender , EventArgs e) => {
				NSApplication.SharedApplication.StopModal();
			};
		}

		//strongly typed window accessor
		public new WindowDownloadSoftwareUpdater Window {
			get {
				return (WindowDownloadSoftwareUpdater)base.Window;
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
			// Control stays here until the window is closed.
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
			// A close request simply hides the window.
			Hide();
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
