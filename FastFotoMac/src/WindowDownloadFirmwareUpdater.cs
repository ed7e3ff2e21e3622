/*
 * Window telling the user to fetch a firmware updater. OnShow fills the title, buttons and text
 * from localization keys. Cancel closes the window. Next hands the fixed download link to the
 * system "open" command and then closes. Either close fires the controller's WillClose handler,
 * which ends the modal session.
 */
using System;
using Foundation;
using AppKit;
using System.Diagnostics;

using FastFotoCore;
using FastFotoCore.Localization;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	[Register ("WindowDownloadFirmwareUpdater")]
	public partial class WindowDownloadFirmwareUpdater : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowDownloadFirmwareUpdater (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDownloadFirmwareUpdater (NSCoder coder) : base (coder)
		{
		}

		#endregion

		/// <summary>
		/// Download link that Next passes to "open".
		/// </summary>
		readonly string urlFirmwareUpdater = "https://downloads.vendor.example/drivers/firmware-updater.dmg";

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		public void OnShow()
		{
			UpdateLocalization();
		}


		void UpdateLocalization()
		{
			Title = LocalizationManager.GetLocalizedString("download_firmware_updater_title");
			labelNext.Title = LocalizationManager.GetLocalizedString("button_next");
			labelCancel.Title = LocalizationManager.GetLocalizedString("button_cancel");

			labelText.StringValue = LocalizationManager.GetLocalizedString("download_firmware_updater_text");
		}

		[Action ("buttonCancel:")]
		void buttonCancel (NSObject sender)
		{
			Close();
		}

		[Action ("buttonNext:")]
		void buttonNext (NSObject sender)
		{
			// Process.Start returns once "open" is launched, and disposing the handle does not
			// wait for it, so the window closes right away.
			using (Process proc = Process.Start("open", urlFirmwareUpdater))
			{
			}
			Close();
		}
	}
}
