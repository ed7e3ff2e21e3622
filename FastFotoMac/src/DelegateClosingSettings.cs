/*
 * Stops the application's modal session when the settings window is about to close, so the code
 * that ran that window modally can continue.
 */
using Foundation;
using FastFotoCore;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;
using AppKit;

namespace FastFotoMac
{
	public class DelegateClosingSettings : DelegateClosing
	{
		public DelegateClosingSettings(IWindow window) : base(window)
		{		
		}

		public override void WillClose(NSNotification notification)
		{
			Log.Debug("modal", "Stop modal for {0}", notification.Description);
			NSApplication.SharedApplication.StopModal();
		}

	}
}
