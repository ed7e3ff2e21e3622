/*
 * Shows macOS user notifications and reacts when the user clicks one. The notifications cover
 * plain messages, Dropbox and Google Drive copies, Photos imports and a roller-cleaning reminder.
 * Each notification stores a type string in its UserInfo dictionary, and some also store one
 * parameter. OnNotificationActivated reads these back to decide whether to open a folder in
 * Finder, open a URL or do nothing. The Dropbox, Google Drive and Photos notifications each reuse
 * one cached object that is refilled on every call, while plain and roller notifications are built
 * fresh. Every path goes through the private ShowNotification, which sets the sound, the delivery
 * time and the title.
 */
using System;

using Foundation;
using AppKit;

using FastFotoCore;
using FastFotoCore.Notifications;
using FastFotoCore.Localization;
using FastFotoCore.Config;

namespace FastFotoMac
{
	public class NotificationProviderMac : INotificationProvider
    {
		public NotificationProviderMac()
		{
            Log.Debug("notifications", "Creating notifications provider");

            _notificationCenter = NSUserNotificationCenter.DefaultUserNotificationCenter;
			// Returning true makes the center present notifications even while this app is
			// frontmost, where by default they would be delivered without being shown.
			_notificationCenter.ShouldPresentNotification = (_, __) => true;
			_notificationCenter.DidActivateNotification += OnNotificationActivated;
		}

		/// <summary>
		/// The title passed in is later overwritten with the fixed app name by the private
		/// ShowNotification; only the message survives, as the body text.
		/// </summary>
		public void ShowNotification(string title, string message)
		{
            Log.Debug("notifications", "Calling ShowNotification(title: {0}, message: {1})", title, message);

			var notification = new NSUserNotification();
			notification.Title = title;
			notification.InformativeText = message;

			notification.HasActionButton = false;
		    notification.OtherButtonTitle = "button_close".ToLocalize();
			// A plain message: its type matches no branch in OnNotificationActivated.
			notification.UserInfo = new NSDictionary(new NSString(_keyNotificationType), new NSString(_notificationTypeMessage));

			ShowNotification(notification);
		}

		public void ShowNotificationDropbox(int copiedPhotosCount, string pathDropboxFolder)
		{
            Log.Debug("notifications", "Showing notification Dropbox");
			ShowNotification(GetNotificationDropbox(copiedPhotosCount, pathDropboxFolder));
		}

		public void ShowNotificationGoogleDrive(int copiedPhotosCount, string urlFastFotoFolder)
		{
            Log.Debug("notifications", "Showing notification GoogleDrive");
			ShowNotification(GetNotificationGoogleDrive(copiedPhotosCount, urlFastFotoFolder));
		}

        public void ShowNotificationCleanRollers()
        {
			var notification = new NSUserNotification();
			notification.Title = "FastFoto";
			notification.InformativeText = "notification_clean_roller_mac".ToLocalize();

			notification.HasActionButton = false;
			notification.OtherButtonTitle = "button_close".ToLocalize();

            // The video URL is stored as the parameter so that OnNotificationActivated can hand it
            // to NSWorkspace when the notification is clicked.
            notification.UserInfo = new NSDictionary(new NSString(_keyNotificationType), new NSString(_notificationTypeOpenURL),
                                                     new NSString(_keyParameter1), ConfigConstant.urlVideo);
            ShowNotification(notification);
        }

		public void RemoveAllNotifications()
		{
			_notificationCenter.RemoveAllDeliveredNotifications();
		}

        public void ShowNotificationPhotos(int importedPhotosCount)
        {
            ShowNotification(GetNotificationPhotos(importedPhotosCount));
        }

		#region Infrastructure

		/// <summary>
		/// The shared fields are set last, so the title "FastFoto" replaces whatever title the
		/// caller set. The delivery date is the current time, so the notification is delivered at
		/// once.
		/// </summary>
		void ShowNotification(NSUserNotification notification)
		{
			notification.SoundName = NSUserNotification.NSUserNotificationDefaultSoundName;
			notification.DeliveryDate = (NSDate) DateTime.Now;
			notification.Title = "FastFoto";

			_notificationCenter.ScheduleNotification(notification);
		}

		/// <summary>
		/// Reuses one cached Dropbox notification and rewrites its button titles, text and UserInfo
		/// on each call, so the latest count and path replace the previous ones. Only a count above
		/// 1 picks the plural string, so 0 and 1 both use the singular one. For example, a count of
		/// 3 formats the plural template with 3.
		/// </summary>
		NSUserNotification GetNotificationDropbox(int copiedPhotosCount, string pathDropboxFolder)
		{
			if (_notificationDropbox == null)
			{
                Log.Debug("notifications", "Creating notification dropbox");

				_notificationDropbox = new NSUserNotification();
				_notificationDropbox.HasActionButton = true;
			}

		    _notificationDropbox.ActionButtonTitle = "view_now".ToLocalize();
            _notificationDropbox.OtherButtonTitle = "button_close".ToLocalize();
            string locString = copiedPhotosCount > 1 ? "dropbox_notification_plural" : "dropbox_notification";
		    _notificationDropbox.InformativeText = string.Format(locString.ToLocalize(), copiedPhotosCount);

			_notificationDropbox.UserInfo = new NSDictionary(new NSString(_keyNotificationType), new NSString(_notificationTypeDropbox),
			                                                 new NSString(_keyParameter1), new NSString(pathDropboxFolder));
			return _notificationDropbox;
		}

		/// <summary>
		/// Follows the same caching and plural rule as the Dropbox notification, using the Google
		/// Drive strings and storing the folder URL as the parameter.
		/// </summary>
		NSUserNotification GetNotificationGoogleDrive(int copiedPhotosCount, string urlFastFotoFolder)
		{
			if (_notificationGoogleDrive == null)
			{
                Log.Debug("notifications", "Creating notification google drive");

				_notificationGoogleDrive = new NSUserNotification();
			    _notificationGoogleDrive.HasActionButton = true;
			}

		    _notificationGoogleDrive.ActionButtonTitle = "view_now".ToLocalize();
		    _notificationGoogleDrive.OtherButtonTitle = "button_close".ToLocalize();
            string locString = copiedPhotosCount > 1 ? "notification_google_drive_plural" : "notification_google_drive";
		    _notificationGoogleDrive.InformativeText = string.Format(locString.ToLocalize(), copiedPhotosCount);

			_notificationGoogleDrive.UserInfo = new NSDictionary(new NSString(_keyNotificationType), new NSString(_notificationTypeGoogleDrive),
			                                                     new NSString(_keyParameter1), new NSString(urlFastFotoFolder));
			return _notificationGoogleDrive;
		}

		/// <summary>
		/// This notification is cached like the others but has no action button and no parameter.
		/// Its type matches no branch in OnNotificationActivated, so clicking it does nothing.
		/// </summary>
		NSUserNotification GetNotificationPhotos(int importedPhotosCount)
		{
			if (_notificationApplePhotos == null)
			{
                Log.Debug("notifications", "Creating notification Photos");

				_notificationApplePhotos = new NSUserNotification();
				_notificationApplePhotos.HasActionButton = false;
			}

		    _notificationApplePhotos.OtherButtonTitle = "button_close".ToLocalize();
            string locString = importedPhotosCount > 1 ? "notification_photos_plural" : "notification_photos";
            _notificationApplePhotos.InformativeText = string.Format(locString.ToLocalize(), importedPhotosCount);
			_notificationApplePhotos.UserInfo = new NSDictionary(new NSString(_keyNotificationType), new NSString(_notificationTypeIPhoto));
			
			return _notificationApplePhotos;
		}

		#region Events

		/// <summary>
		/// Dispatches on the type string stored in UserInfo. Types without a branch, which are the
		/// plain message and Photos types, are ignored.
		/// </summary>
		void OnNotificationActivated(object sender, UNCDidActivateNotificationEventArgs e)
		{
            Log.Debug("notifications", "User activated notification: {0}", e.Notification.ActionButtonTitle);

		    if (e.Notification.UserInfo[_keyNotificationType].ToString() == _notificationTypeDropbox)
			{
				string pathFastfotoFolder = e.Notification.UserInfo[_keyParameter1].ToString();
				// The path is placed inside single quotes, with each backslash doubled and each
				// inner quote rewritten as '\''. For example, a folder named a'b is passed as
				// 'a'\''b'.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(@"open", "-a finder '" + pathFastfotoFolder.Replace("\\", "\\\\").Replace("'", "'\\''") + "'"));
			}

            else if (e.Notification.UserInfo[_keyNotificationType].ToString() == _notificationTypeGoogleDrive)
			{
				string googleDriveFolderUrl = e.Notification.UserInfo[_keyParameter1].ToString();
				// The Google Drive value is a web URL, handed to open so the system opens it.
				System.Diagnostics.Process.Start("open", googleDriveFolderUrl);
			}

			else if (e.Notification.UserInfo[_keyNotificationType].ToString() == _notificationTypeOpenURL)
            {
                string url = e.Notification.UserInfo[_keyParameter1].ToString();
                if (url != null)
                {
			        var nsUrl = new NSUrl(url);
			        NSWorkspace.SharedWorkspace.OpenUrl(nsUrl);
                }
			}
		}

		#endregion

        #endregion

        #region Private

        /// <summary>
        /// The notification center is the system default one, wired once in the constructor. The
        /// three cached notifications stay null until their Get method first runs.
        /// </summary>
        private readonly NSUserNotificationCenter _notificationCenter;
		private NSUserNotification _notificationDropbox;
		private NSUserNotification _notificationGoogleDrive;
		private NSUserNotification _notificationApplePhotos;

		/// <summary>
		/// These are the UserInfo keys: one holds the notification type and the other its single
		/// optional parameter, which is a folder path or URL.
		/// </summary>
		const string _keyNotificationType = "notification_type";
		const string _keyParameter1 = "parameter_1";

		const string _notificationTypeOpenURL = "openurl";
		const string _notificationTypeDropbox = "dropbox";
		const string _notificationTypeGoogleDrive = "google_drive";
		const string _notificationTypeIPhoto = "iphoto";
		const string _notificationTypeMessage = "message";

		#endregion
	}
}
