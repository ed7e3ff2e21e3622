/*
 * Exposes this object to other processes over an NSConnection registered as "FastFotoService", so
 * that client can reach the exported selectors below. Init must run before anything else: it wires
 * the shared core subsystems (config, Dropbox, Google Drive, Apple Photos, dialogs, UI, scan jobs)
 * to their Mac implementations. The transfer methods check the incoming photo list and the cloud
 * account state, turn the NSArray of path strings into a List<string> and pass it to the core
 * uploaders. Where they report back, they post distributed notifications named after
 * FFAppNotificationType. The remaining exports read or write photo metadata through MetaDataEditor
 * by file path, or move settings between NSDictionary keys and the config and settings objects.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using Foundation;
using AppKit;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Dropbox;
using FastFotoCore.Ui;
using FastFotoCore.Notifications;
using FastFotoCore.Localization;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.PushButtonCore;
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.TwainMessageSuppressor;
using FastFotoCore.ScanJob.MetaData;


namespace FastFotoMac
{
	public class FastFotoService : NSObject
	{
		/// <summary>
		/// Log tag used by Init's start and end messages.
		/// </summary>
		private const string _TAG = "FastFotoService";

		/// <summary>
		/// Created in Init and handed to the Dropbox, Google Drive, Apple Photos and notifier
		/// setup; Destroy calls into it, so calling Destroy before Init throws
		/// NullReferenceException.
		/// </summary>
		private NotificationProviderMac _notificationProvider;

		/// <summary>
		/// Holds the vended connection; null until Init runs.
		/// </summary>
		private NSConnection _connection = null;

		#region Constructors

		public FastFotoService()
		{
		}
		#endregion
		/// <summary>
		/// Members are posted by their ToString names, so renaming one changes the notification
		/// name that listeners must observe.
		/// </summary>
		public enum FFAppNotificationType
		{ 
			ScanningFinished,
			CommunicationError,
			GoogleDriveConfigured,
            TransferCompleted,
		}

		#region Public API

        /// <summary>
        /// Posts with the enum member name, no sender object and no userInfo, and asks for
        /// immediate delivery (last argument true).
        /// </summary>
        public static void SendNotificationToFFMainApp(FFAppNotificationType type)
        {
			NSDistributedNotificationCenter notificationCenter = new NSDistributedNotificationCenter();
            notificationCenter.PostNotificationName(type.ToString(), null, null, true);
        }

        /// <summary>
        /// The notification provider is created before the Dropbox, Google Drive, Apple Photos and
        /// notifier calls that receive it. The installation implementation is assigned before
        /// CheckProgramsInstallation runs against it.
        /// </summary>
        public void Init()
		{
				// setup connection object for Fast Foto Main App to transfer photos
			Log.Debug(_TAG, "Init Start");

            // Registers this object under the service name; the Export selectors on this class are
            // what connecting clients call.
            _connection = NSConnection.CreateService("FastFotoService", this);
            
			// Setup core classes
			ConfigManager.Init();

            _notificationProvider = new NotificationProviderMac();
		          
			DropboxManager.Init(new DropboxEnvironmentMac(), _notificationProvider);
			GoogleDriveUtility.Init(_notificationProvider);
            ApplePhotosUtility.Init(_notificationProvider);

			ErrorMessageDialog.Init(new ErrorMessageDialogProviderMac());
			InstallationUtility.AssignImplementation(new MacInstallationUtility());
			PhotoViewersConductor.Init(new PhotoViewersConductorMac());
			TwainWindowSuppressor.Init(new TwainWindowSuppressorProviderMac());
            InstallationUtility.CheckProgramsInstallation();

            UiManager.Init(new UiFactoryMac(), new UIWindowFacadeMac());
            FastFotoCore.ScanJob.BaseScanJob.InitScanJob();

            // General startup
            NotifierFactory.TryInit(_notificationProvider);

            Log.Debug(_TAG, "Init End");
		}

		public void Destroy()
		{
			_notificationProvider.RemoveAllNotifications();
			FastFotoCore.ScanJob.BaseScanJob.FinScanJob();
		}

		/// <summary>
		/// async void, so the remote caller gets no completion result; the TransferCompleted
		/// notification at the end is the signal instead. Empty input or no connectivity ends early
		/// with CommunicationError. When the account is still unconfigured after Login, the upload
		/// is skipped but TransferCompleted is still posted.
		/// </summary>
		[Export("transferPhotosToGoogleDrive:")]
		public async void TransferPhotosToGoogleDrive(NSArray photos)
		{
			// show empty photos dialog
			if (photos == null || photos.Count == 0)
			{
				ErrorMessageDialog.Show("You have not selected any photo.");
				SendNotificationToFFMainApp(FFAppNotificationType.CommunicationError);
				return;
			}

			if (!IsConnectedToTheInternet())
			{
				ErrorMessageDialog.Show("there_is_no_internet_connection".ToLocalize());
				SendNotificationToFFMainApp(FFAppNotificationType.CommunicationError);
				return;
			}
            // The configured flag is read only after token validation, and again after a possible
            // login at 114.
            GoogleDriveUtility.ValidateAccessToken();
			// run Google Drive Account configurator
			if (!IsGoogleDriveConfigured())
            {
                await GoogleDriveUtility.Login();
            }

			if (IsGoogleDriveConfigured())
			{
                NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
                // With automatic import on, the upload runs only if the user picks Continue in the
                // warning dialog. With it off, the upload runs without asking. Example: auto
                // import on and Cancel chosen → no upload, but the app is still deactivated and
                // TransferCompleted is posted.
                if ((ConfigManager.shouldImportAutomaticallyGoogleDrive && TransferPhotos("Google Drive")) || !ConfigManager.shouldImportAutomaticallyGoogleDrive)
				{
					List<string> photosFileNames = new List<string>();
					// Each array item is read as an NSString path and converted to string; the
					// same conversion loop recurs in every photo-taking export.
					for (uint i = 0; i < photos.Count; i++)
					{
						NSString photo = photos.GetItem<NSString>(i);
						photosFileNames.Add((string)photo);
					}
					// false here, versus true in the automatic path at 226.
					GoogleDriveUtility.RunUploadingPhotos(photosFileNames, false);
					UiManager.instance.ShowView("google_drive_upload_photos", "window_google_drive", false);
					NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
					UiManager.instance.ShowWindow("window_google_drive");
				}
			}
			NSApplication.SharedApplication.Deactivate();
			SendNotificationToFFMainApp(FFAppNotificationType.TransferCompleted);
        }

        /// <summary>
        /// Returns false only for a null or empty array; every other path returns true, including
        /// when the upload fails and the configurator is opened instead. Unlike the Google Drive
        /// path, there is no connectivity check here.
        /// </summary>
        [Export("transferPhotosToDropbox:")]
		public bool TransferPhotosToDropbox(NSArray photos)
		{
			// show empty photos dialog
			if (photos == null || photos.Count == 0)
			{
				ErrorMessageDialog.Show("You have not selected any photo.");
				SendNotificationToFFMainApp(FFAppNotificationType.CommunicationError);
				return false;
			}

			// run Dropbox Account configurator
			if (ConfigManager.isDropboxConfigured)
			{
				NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
				if ((ConfigManager.shouldImportAutomaticallyDropbox && TransferPhotos("Dropbox")) || !ConfigManager.shouldImportAutomaticallyDropbox)
				{
					List<string> photosFileNames = new List<string>();
					for (uint i = 0; i < photos.Count; i++)
					{
						NSString photo = photos.GetItem<NSString>(i);
						photosFileNames.Add((string)photo);
					}
						//upload
					bool status = DropboxManager.TrySyncWithDropbox(photosFileNames, false, false);
					// A failed sync start falls back to the account configurator instead of the
					// progress view.
					if (status)
					{
						UiManager.instance.ShowView("dropbox_copy_foto", "window_dropbox", false);
						UiManager.instance.ShowWindow("window_dropbox");
					}
					else {
						DropboxManager.dropboxConfigurator.StartConfigurate();
					}
				}
			}
			else
			{
				DropboxManager.dropboxConfigurator.StartConfigurate();
			}
            NSApplication.SharedApplication.Deactivate();
			SendNotificationToFFMainApp(FFAppNotificationType.TransferCompleted);
            return true;
		}

        /// <summary>
        /// No notification is posted on any path here, unlike the other transfer exports.
        /// </summary>
        [Export("transferPhotosToFacebook:")]
        private void TransferPhotosToFacebook(NSArray photos)
        {
			// show empty photos dialog
			if (photos == null || photos.Count == 0)
			{
				ErrorMessageDialog.Show("You have not selected any photo.");
				return;
			}

			if (!IsConnectedToTheInternet())
			{
				ErrorMessageDialog.Show(StringExtentions.ToLocalize("there_is_no_internet_connection"));
				return;
			}

			// The token is checked again afterwards, so the share view opens only if a token is
			// present by the time ShowWindow returns.
			if (string.IsNullOrEmpty(ConfigManager.facebookAccessToken))
			{
				UiManager.instance.ShowWindow("window_browser", "facebook_login", null, "Facebook Login");
			}

			if (!string.IsNullOrEmpty(ConfigManager.facebookAccessToken))
			{
				List<string> photosFileNames = new List<string>();
				for (uint i = 0; i < photos.Count; i++)
				{
					NSString photo = photos.GetItem<NSString>(i);
					photosFileNames.Add((string)photo);
				}

				// The path list goes to the share view as its argument, and the share window is
				// shown with the main window passed alongside it.
				UiManager.instance.ShowView("facebook_share", "window_facebook_share", photosFileNames);
				UiManager.instance.ShowWindow("window_facebook_share", UiManager.instance.GetWindow("window_main"));
			}
        }

        /// <summary>
        /// Runs silently: no empty-list, connectivity or confirmation checks. Nothing happens
        /// unless the account is configured and automatic import is enabled.
        /// </summary>
        [Export("runGoogleDriveAutomaticUploadPhotos:")]
        public void RunGoogleDriveAutomaticUploadPhotos(NSArray photos)
        {
            GoogleDriveUtility.ValidateAccessToken();
			if (IsGoogleDriveConfigured() && ConfigManager.shouldImportAutomaticallyGoogleDrive)
			{
				List<string> photosFileNames = new List<string>();
				for (uint i = 0; i < photos.Count; i++)
				{
					NSString photo = photos.GetItem<NSString>(i);
					photosFileNames.Add((string)photo);
				}
				GoogleDriveUtility.RunUploadingPhotos(photosFileNames, true);
			}
        }

        /// <summary>
        /// Passes true for both flags, where the manual Dropbox transfer passes false, false; the
        /// sync result is ignored.
        /// </summary>
        [Export("syncDropboxAutomatic:")]
        public void SyncDropboxAutomatic(NSArray photos)
		{
			if (ConfigManager.shouldImportAutomaticallyDropbox)
			{
				List<string> photosFileNames = new List<string>();
				for (uint i = 0; i < photos.Count; i++)
				{
					NSString photo = photos.GetItem<NSString>(i);
					photosFileNames.Add((string)photo);
				}
				DropboxManager.TrySyncWithDropbox(photosFileNames, true, true);
			}
		}

		/// <summary>
		/// Opens the file read-only while allowing other readers and writers, and reads custom
		/// metadata, tags and caption from the same stream. Returns null, without reading tags or
		/// caption, when no custom metadata is found.
		/// </summary>
		[Export("getFFMetaData:")]
		public NSDictionary GetMetaData(NSString destinationPath)
		{
			using (FileStream outputStream = new FileStream(destinationPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				FFMetaData metadata = MetaDataEditor.GetCustomMetadata(outputStream);

				if (metadata == null) {
					return null;
				}

				NSMutableDictionary metadataDictionary = new NSMutableDictionary();

				metadataDictionary.SetValueForKey(new NSNumber(metadata.isAutoEnh), new NSString("isAutoEnh"));
				metadataDictionary.SetValueForKey(new NSNumber(metadata.isRedEyes), new NSString("isRedEyes"));
				metadataDictionary.SetValueForKey(new NSNumber(metadata.isColorRestorated), new NSString("isColorRestorated"));
				metadataDictionary.SetValueForKey(new NSNumber(metadata.isScanned), new NSString("isScanned"));
				metadataDictionary.SetValueForKey(new NSString(metadata.dateTag), new NSString("dateTag"));

				NSMutableArray tagsArray = new NSMutableArray();
				string[] tags = MetaDataEditor.GetTags(outputStream);

				// The "tags" key is present only when GetTags returns non-null; an empty array
				// still yields an empty "tags" entry.
				if (tags != null) {
					foreach (string item in tags) {
						tagsArray.Add(new NSString(item));
					}
					metadataDictionary.SetValueForKey(tagsArray, new NSString("tags"));
				}
					
				FFTextCaption textCaption = MetaDataEditor.GetTextCaption(outputStream);
				// Caption keys match the ones ModifyTextCaption reads, so a dictionary read here
				// can be edited and sent back.
				if (textCaption != null) {
					
					metadataDictionary.SetValueForKey(new NSString(textCaption.text), new NSString("textCaptionText"));
					metadataDictionary.SetValueForKey(new NSNumber(textCaption.fontSize), new NSString("textCaptionFontSize"));
					metadataDictionary.SetValueForKey(new NSString(textCaption.fontFamily), new NSString("textCaptionFontFamily"));

				}

				return metadataDictionary;
			}
		}

			// Modify the meta-data / EXIF tags, including the captured date, orientation, tags, and/or text caption

		[Export("modifyTagsWithPath:tags:")]
		public void ModifyTags(NSString destinationPath, NSArray<NSString> tags) {

			// FileMode.Open throws if the file does not exist. This constructor shares the file
			// for reading only, so another open writer makes it fail. The passed tags are
			// converted into a string array for the editor.
			using (FileStream outputStream = new FileStream(destinationPath, FileMode.Open, FileAccess.ReadWrite)) {

				List<string> tagsArray = new List<string>();

				for (uint i = 0; i < tags.Count; i++) {
					tagsArray.Add(tags.GetItem<NSString>(i));
				}

				MetaDataEditor.ModifyTags(outputStream, tagsArray.ToArray());
			}
		}

		[Export("modifyTextCaptionWithPath:textCaption:")]
		public void ModifyTextCaption(NSString destinationPath, NSDictionary inTextCaption) {

			// The file is opened before the keys are checked, so a missing file throws even when
			// the dictionary is incomplete. If any of the three caption keys is absent, nothing is
			// written.
			using (FileStream outputStream = new FileStream(destinationPath, FileMode.Open, FileAccess.ReadWrite)) {

				NSString text = (NSString)inTextCaption.ValueForKey(new NSString("textCaptionText"));
				NSNumber size = (NSNumber)inTextCaption.ValueForKey(new NSString("textCaptionFontSize"));
				NSString font = (NSString)inTextCaption.ValueForKey(new NSString("textCaptionFontFamily"));

				if (text == null || size == null || font == null) {
					return;
				}

				FFTextCaption textCaption = new FFTextCaption();
				textCaption.text = text;
				textCaption.fontFamily = font;
				// Int32Value truncates a fractional font size, e.g. 12.7 becomes 12.
				textCaption.fontSize = size.Int32Value;

				MetaDataEditor.ModifyTextCaption(outputStream, textCaption);
			}
		}

		[Export("modifyExifWithPath:date:orientation:")]
		public void ModifyExif(NSString destinationPath, NSDate date, NSNumber orientation) {

			using (FileStream outputStream = new FileStream(destinationPath, FileMode.Open, FileAccess.ReadWrite)) {

				// A null date stays null and is passed through as no capture date.
				DateTime? captureDate = null;

				if (date != null) {
					captureDate = NSDateToDateTime(date);
				}

				if (orientation != null) {
					// The raw integer is cast to the enum with no range check; a null orientation
					// uses OrientationNone instead.
					MetaDataEditor.Orientation cameraOrientation = (MetaDataEditor.Orientation)orientation.Int32Value;
					MetaDataEditor.ModifyExif(outputStream, captureDate, cameraOrientation);					
				}

				else {
					MetaDataEditor.ModifyExif(outputStream, captureDate, MetaDataEditor.Orientation.OrientationNone);
				}
			}
		}
			
		[Export("isDropboxConfigured")]
		public bool IsDropboxConfigured()
		{
			return ConfigManager.isDropboxConfigured;
		}

		[Export("isGoogleDriveConfigured")]
		public bool IsGoogleDriveConfigured()
		{
			return ConfigManager.isGoogleDriveConfigured;
		}

		/// <summary>
		/// The save path is stored before the configurator opens, whether or not the path update
		/// succeeds.
		/// </summary>
		[Export("startDropboxConfig:")]
		public void StartDropboxConfig(NSString rootPath)
		{
			ConfigManager.TrySetPathToSavePhoto(rootPath);
			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
			DropboxManager.dropboxConfigurator.StartConfigurate();
		}

		/// <summary>
		/// async void. GoogleDriveConfigured is posted only when login leaves the account
		/// configured. Nothing is posted when offline or already configured, and in the latter case
		/// rootPath is not applied.
		/// </summary>
		[Export("startGoogleDriveConfig:")]
		public async void StartGoogleDriveConfig(NSString rootPath)
		{
			if(!IsConnectedToTheInternet())
			{
                ErrorMessageDialog.Show("there_is_no_internet_connection".ToLocalize());
				return;
			}

			if (!IsGoogleDriveConfigured())
			{
				ConfigManager.TrySetPathToSavePhoto(rootPath);
                await GoogleDriveUtility.Login();
                if (IsGoogleDriveConfigured())
                {
                    SendNotificationToFFMainApp(FFAppNotificationType.GoogleDriveConfigured);
                }

			}
		}

		[Export("disableDropbox")]
		public void DisableDropbox() {

			// Right-to-left languages get a mirrored window; the second argument tells the window
			// which service it is for.
			string window = (ConfigManager.isRtoLLanguage) ? "window_disable_cloud_service_rtl" : "window_disable_cloud_service";
			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
			UiManager.instance.ShowWindow(window, "dropbox");
		}

		[Export("disableGoogleDrive")]
		public void DisableGoogleDrive() {
			string window = (ConfigManager.isRtoLLanguage) ? "window_disable_cloud_service_rtl" : "window_disable_cloud_service";
			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
			UiManager.instance.ShowWindow(window, "google_drive");
		}

		/// <summary>
		/// Values come from a newly constructed SettingsDropbox each call; the four keys match
		/// those read by SetDropboxSetting.
		/// </summary>
		[Export("dropBoxSetting")]
		public NSDictionary DropBoxSetting()
		{
			NSMutableDictionary dict = new NSMutableDictionary();
			SettingsDropbox settings = new SettingsDropbox();
			dict.SetValueForKey(new NSNumber(settings.shouldSyncAutomatically), new NSString("shouldSyncAutomatically"));
			dict.SetValueForKey(new NSNumber(settings.shouldSyncEnhanced), new NSString("shouldSyncEnhanced"));
			dict.SetValueForKey(new NSNumber(settings.shouldSyncBacksides), new NSString("shouldSyncBacksides"));
			dict.SetValueForKey(new NSNumber(settings.shouldSyncOriginal), new NSString("shouldSyncOriginal"));
			return dict;
		}

		[Export("googleDriveSetting")]
		public NSDictionary GoogleDriveSetting()
		{
			NSMutableDictionary dict = new NSMutableDictionary();
			SettingsGoogleDrive settings = new SettingsGoogleDrive();
			dict.SetValueForKey(new NSNumber(settings.shouldSyncAutomatically), new NSString("shouldSyncAutomatically"));
			dict.SetValueForKey(new NSNumber(settings.shouldSyncEnhanced), new NSString("shouldSyncEnhanced"));
			dict.SetValueForKey(new NSNumber(settings.shouldSyncBacksides), new NSString("shouldSyncBacksides"));
			dict.SetValueForKey(new NSNumber(settings.shouldSyncOriginal), new NSString("shouldSyncOriginal"));
			return dict;
		}

		[Export("setDropboxSetting:")]
		public void SetDropboxSetting(NSDictionary dict)
		{

			// All four keys are required: a missing key yields a null NSNumber, and the BoolValue
			// read below throws.
			NSNumber shouldSyncAutomatically = (NSNumber)dict.ValueForKey(new NSString("shouldSyncAutomatically"));
            NSNumber shouldSyncEnhanced = (NSNumber)dict.ValueForKey(new NSString("shouldSyncEnhanced"));
            NSNumber shouldSyncBacksides = (NSNumber)dict.ValueForKey(new NSString("shouldSyncBacksides"));
            NSNumber shouldSyncOriginal = (NSNumber)dict.ValueForKey(new NSString("shouldSyncOriginal"));
			SettingsDropbox settings = new SettingsDropbox();
			settings.shouldSyncAutomatically = shouldSyncAutomatically.BoolValue;
			settings.shouldSyncEnhanced = shouldSyncEnhanced.BoolValue;
			settings.shouldSyncBacksides = shouldSyncBacksides.BoolValue;
			settings.shouldSyncOriginal = shouldSyncOriginal.BoolValue;
		}

		[Export("setGoogleDriveSetting:")]
		public void SetGoogleDriveSetting(NSDictionary dict)
		{
			// Same four required keys as the Dropbox setter, applied to a new SettingsGoogleDrive.
			NSNumber shouldSyncAutomatically = (NSNumber)dict.ValueForKey(new NSString("shouldSyncAutomatically"));
			NSNumber shouldSyncEnhanced = (NSNumber)dict.ValueForKey(new NSString("shouldSyncEnhanced"));
			NSNumber shouldSyncBacksides = (NSNumber)dict.ValueForKey(new NSString("shouldSyncBacksides"));
			NSNumber shouldSyncOriginal = (NSNumber)dict.ValueForKey(new NSString("shouldSyncOriginal"));
			SettingsGoogleDrive settings = new SettingsGoogleDrive();
			settings.shouldSyncAutomatically = shouldSyncAutomatically.BoolValue;
			settings.shouldSyncEnhanced = shouldSyncEnhanced.BoolValue;
			settings.shouldSyncBacksides = shouldSyncBacksides.BoolValue;
			settings.shouldSyncOriginal = shouldSyncOriginal.BoolValue;
		}

		[Export("showPhotosIsNotSetupWindow")]
		public void ShowPhotosIsNotSetupWindow() {
			// The window is chosen by text direction, and the dialog type passed selects the
			// "Photos not set up" variant.
			string window = (ConfigManager.isRtoLLanguage) ? "window_cancel_rtl" : "window_cancel";
			UiManager.instance.ShowWindow(window, DialogCancelType.PhotosIsNotSetup);
		}

		[Export("getIsPhotosSetup")]
		public bool GetIsPhotosSetup() {
			return ApplePhotosUtility.GetIsPhotosSetup();
		}

		/// <summary>
		/// No empty-list check; an empty array passes an empty list to AddImagesToPhotos.
		/// </summary>
		[Export("sendPhotoToApplePhotos:")]
		public void SendPhotoToApplePhotos(NSArray photos) {
			List<string> photosPath = new List<string>();
			for (uint i = 0; i < photos.Count; i++) {
				NSString photo = photos.GetItem<NSString>(i);
				photosPath.Add((string)photo);
			}
			ApplePhotosUtility.AddImagesToPhotos(photosPath);
		}

		[Export("setShouldSaveToPhotos:")]
		public void SetShouldSaveToPhotos(bool value) {
			ConfigManager.shouldSavePhotosToApplePhotos = value;
		}

		[Export("shouldSaveToPhotos")]
		public bool ShouldSaveToPhotos() {
			return ConfigManager.shouldSavePhotosToApplePhotos;
		}

		/// <summary>
		/// Missing keys default to false and overwrite the current config. Example: a dictionary
		/// holding only isAutoEnhance = 1 sets isAutoEnhance true and the other four flags false.
		/// Each key is looked up twice: once for the null test and once for the value.
		/// </summary>
		[Export("updateConfigSettting:")]
		public void updateConfigSetting(NSDictionary setting) {

			bool shouldApplyEnchancementsToOriginal = ((NSNumber)(setting.ValueForKey(new NSString("shouldApplyEnchancementsToOriginal")))) == null ? false : ((NSNumber)(setting.ValueForKey(new NSString("shouldApplyEnchancementsToOriginal")))).BoolValue;
			bool shouldRemoveRedEyes = ((NSNumber)(setting.ValueForKey(new NSString("shouldRemoveRedEyes")))) == null ? false : ((NSNumber)(setting.ValueForKey(new NSString("shouldRemoveRedEyes")))).BoolValue;
			bool shouldScanPhotoBack = ((NSNumber)(setting.ValueForKey(new NSString("shouldScanPhotoBack")))) == null ? false : ((NSNumber)(setting.ValueForKey(new NSString("shouldScanPhotoBack")))).BoolValue;
			bool shouldRestoreFadedColor = ((NSNumber)(setting.ValueForKey(new NSString("shouldRestoreFadedColor")))) == null ? false : ((NSNumber)(setting.ValueForKey(new NSString("shouldRestoreFadedColor")))).BoolValue;
			bool isAutoEnhance = ((NSNumber)(setting.ValueForKey(new NSString("isAutoEnhance")))) == null ? false : ((NSNumber)(setting.ValueForKey(new NSString("isAutoEnhance")))).BoolValue;

			ConfigManager.shouldApplyEnchancementsToOriginal = shouldApplyEnchancementsToOriginal;
			ConfigManager.shouldRemoveRedEyes = shouldRemoveRedEyes;
			ConfigManager.shouldScanPhotoBack = shouldScanPhotoBack;
			ConfigManager.shouldRestoreFadedColor = shouldRestoreFadedColor;
			ConfigManager.isAutoEnhance = isAutoEnhance;
		}

		/// <summary>
		/// Writes scan metadata only when the file exists, with no tags and no caption, and always
		/// marks the photo as scanned. Missing flag keys default to false. Every exception is
		/// swallowed, so callers cannot tell whether anything was written.
		/// </summary>
		[Export("addMetaInfo:param:")]
		public void AddMetaInfo(NSString destinationPath, NSDictionary param) {
			try {
				if (File.Exists(destinationPath)) {

					using (FileStream outputStream = new FileStream(destinationPath, FileMode.Open, FileAccess.ReadWrite)) {

						string[] tags = new string[] { };
						DateTime? capturedDate = null;
													
						NSDate date = (NSDate)param.ValueForKey(new NSString("date"));
						bool isBack = ((NSNumber)(param.ValueForKey(new NSString("isBackSide")))) == null ? false : ((NSNumber)(param.ValueForKey(new NSString("isBackSide")))).BoolValue;
						bool isRedEyes = ((NSNumber)(param.ValueForKey(new NSString("isRedEyes")))) == null ? false : ((NSNumber)(param.ValueForKey(new NSString("isRedEyes")))).BoolValue;
						bool isAutoEnh = ((NSNumber)(param.ValueForKey(new NSString("isAutoEnh")))) == null ? false : ((NSNumber)(param.ValueForKey(new NSString("isAutoEnh")))).BoolValue;
						bool isColorRestorated = ((NSNumber)(param.ValueForKey(new NSString("isColorRestorated")))) == null ? false : ((NSNumber)(param.ValueForKey(new NSString("isColorRestorated")))).BoolValue;


						if (date != null) {
							capturedDate = NSDateToDateTime(date);
						}


						MetaDataEditor.AddMetaInfo(
							outputStream,
							tags,
							capturedDate,
							new FFMetaData {
								isRedEyes = isRedEyes,
								isBack = isBack,
								isAutoEnh = isAutoEnh,
								isColorRestorated = isColorRestorated,
								isScanned = true
							},
							null);

                    }
                }
            }
            catch (Exception)
            {
            }
		}

		#endregion

		#region Private methods

		/// <summary>
		/// NSDate counts seconds from 2001-01-01 00:00 UTC. Example: 86400 seconds gives 2001-01-02
		/// 00:00, and the result has Kind Utc.
		/// </summary>
		private DateTime NSDateToDateTime(NSDate date)
		{
			return new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(date.SecondsSinceReferenceDate);
		}

		/// <summary>
		/// A blocking check on the calling thread: it succeeds once a response stream to the
		/// configured URL opens, and nothing is read from it. Any exception is logged and reported
		/// as offline.
		/// </summary>
		private static bool IsConnectedToTheInternet()
		{
			try
			{
				using (WebClient client = new WebClient())
				using (client.OpenRead(ConfigManager.internetCheckUrl))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Log.Debug("internet_check", "Couls not connect to the " + ConfigManager.internetCheckUrl + " \n Exception: " + ex);
				return false;
			}
		}

        /// <summary>
        /// Shows a modal upload warning with the service name formatted into the localized text.
        /// Right-to-left languages use a custom alert controller, others a warning-style NSAlert.
        /// In both, Continue is the first button, so the result is true only when the first button
        /// is chosen.
        /// </summary>
        private bool TransferPhotos(string serviceName)
        {
            bool status = false;
			if (ConfigManager.isRtoLLanguage)
			{
				WindowAlertRToLController alert = new WindowAlertRToLController();
				alert.Message = string.Format("upload_warning".ToLocalize(), serviceName);
				alert.Button1 = FastFotoCore.ErrorMessageDialog.Enum.ErrorMessageButton.Continue;
				alert.Button2 = FastFotoCore.ErrorMessageDialog.Enum.ErrorMessageButton.Cancel;
				status = ((long)alert.RunModal() == (long)NSAlertButtonReturn.First);
			}
			else {
				NSAlert alert = new NSAlert();
				alert.MessageText = string.Format("upload_warning".ToLocalize(), serviceName);
				alert.AlertStyle = NSAlertStyle.Warning;
				alert.AddButton("button_continue".ToLocalize());
				alert.AddButton("button_cancel".ToLocalize());
				status = ((long)alert.RunModal() == (long)NSAlertButtonReturn.First);
			}
            return status;
        }

		#endregion
	}
}
