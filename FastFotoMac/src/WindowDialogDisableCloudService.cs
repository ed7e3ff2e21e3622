/*
 * Confirmation dialog for turning off a cloud service. OnShow stores the service id and localizes
 * the title and text from keys built on that id. Disable clears the Dropbox setting or logs out of
 * Google Drive. Both buttons then hide the window through its controller, which ends the modal
 * session.
 */
using System;
using Foundation;
using AppKit;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;

namespace FastFotoMac
{
	[Register ("WindowDialogDisableCloudService")]
	public partial class WindowDialogDisableCloudService : NSWindow
	{		
		/// <summary>
		/// Service id from OnShow; it picks both the localization keys and the action on Disable.
		/// </summary>
		string _cloudServiceName;

		#region Constructors

		// Called when created from unmanaged code
		public WindowDialogDisableCloudService (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDialogDisableCloudService (NSCoder coder) : base (coder)
		{
		}

		#endregion

		public void OnShow(string cloudServiceName)
		{
			_cloudServiceName = cloudServiceName;
			labelDescriptionDisable.StringValue = ("are_you_sure_disable_" + cloudServiceName).ToLocalize();
			// Spaces pad the titles so the localized text does not touch the button edges.
			buttonDisable.Title = " " + "disable".ToLocalize() + " ";
			buttonCancel.Title = " " + "button_cancel".ToLocalize() + " ";
			Title = ("title_disable_" + cloudServiceName).ToLocalize();
		}

		[Action ("OnClickDisable:")]
		void OnClickDisable (NSObject sender)
		{
			// Other ids change nothing, but the window is still hidden.
			if (_cloudServiceName == "dropbox")
			{
				ConfigManager.isDropboxConfigured = false;
			}
			else if (_cloudServiceName == "google_drive")
			{
				GoogleDriveUtility.Logout();
			}

			(this.WindowController as IWindow).Hide();
		}

		[Action ("OnClickCancel:")]
		void OnClickCancel (NSObject sender)
		{
			(this.WindowController as IWindow).Hide();
		}
	}
}
