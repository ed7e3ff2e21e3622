using System;
using Foundation;
using AppKit;
using System.Diagnostics;

using FastFotoCore;
using FastFotoCore.Localization;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	[Register ("WindowDownloadSoftwareUpdater")]
	public partial class WindowDownloadSoftwareUpdater : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowDownloadSoftwareUpdater (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDownloadSoftwareUpdater (NSCoder coder) : base (coder)
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

		}

		/// <summary>
		/// Refreshes the localized title, button and text each time the window is shown.
		/// </summary>
		public void OnShow()
		{
			UpdateLocalization();
		}


		void UpdateLocalization()
		{
			Title = LocalizationManager.GetLocalizedString("download_software_updater_title");
			labelNext.Title = LocalizationManager.GetLocalizedString("button_next");
			labelCancel.Title = LocalizationManager.GetLocalizedString("button_cancel");

			labelText.StringValue = LocalizationManager.GetLocalizedString("download_software_updater_text");
		}

		[Action ("buttonCancel:")]
		void buttonCancel (NSObject sender)
		{
			Close();
		}

		[Action ("buttonNext:")]
		void buttonNext (NSObject sender)
		{
			// "open" hands the URL to the system, which opens it in the default browser; the
			// window then closes.
			using (Process proc = Process.Start("open", "https://support.vendor.example/software-updater"))
			{
			}
			Close();
		}
	}
}
