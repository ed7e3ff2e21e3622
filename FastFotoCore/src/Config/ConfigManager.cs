/*
 * Keeps the application's settings in one JSON object held in memory and mirrored to a file under
 * the user's application data folder. Init must run first: it loads the file, or an empty object
 * when the file is missing, unreadable or over 1 MiB, and hooks the object's ListChanged event so
 * that every top-level write through SetValue is saved to disk at once. Typed properties read
 * through TryGetValue, which writes the default back when a key is missing or malformed, and write
 * through SetValue, which can also raise eventOnConfigChanged and copy the value into a restore
 * point. CreateRestorePoint snapshots the object so RestoreFromLastPoint can later roll back, save
 * and notify. Derived properties build save folders, file name prefixes, sample file names and
 * date tags from the stored values.
 */
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.Localization;
using FastFotoCore.PushButtonCore;
using FastFotoCore.Utils;
using Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FastFotoCore.Config
{
	/// <summary>
	/// Static, so all callers share one process-wide settings object; every member that reads or
	/// writes a setting needs Init to have loaded it first.
	/// </summary>
	public static class ConfigManager {

		#region Languages

		/// <summary>
		/// Maps system locale identifiers, both region forms such as "pt-BR" and bare two-letter
		/// codes, to the English language names that the language property returns and that
		/// LocalizationManager looks up by name.
		/// </summary>
		public static Dictionary<String, String> languageInfo = new Dictionary<string, string> {
			{"en", "English"},
			{"ja", "Japanese"},
			{"de", "German"},
			{"fr", "French"},
			{"es", "Spanish"},
			{"it", "Italian"},
			{"pt-PT", "Portuguese"},
			{"pt", "Portuguese"},
			{"nl", "Dutch"},
			{"da", "Danish"},
			{"sv", "Swedish"},
			{"el", "Greek"},
			{"pl", "Polish"},
			{"fi", "Finnish"},
			{"cs", "Czech"},
			{"tr", "Turkish"},
			{"hu", "Hungarian"},
			{"ro", "Romanian"},
			{"ru", "Russian"},
			{"nb", "Norwegian"},
			{"ar", "Arabic"},
			{"sk", "Slovakian"},
			{"uk", "Ukraine"},
			{"lv", "Latvian"},
			{"et", "Estonian"},
			{"lt", "Lithuanian"},
			{"bg", "Bulgarian"},
			{"he", "Hebrew"},
			{"ko", "Korean "},
			{"zh-CN", "Simplified Chinese"},
			{"zh-Hans", "Simplified Chinese"},
			{"zh-TW", "Traditional Chinese"},
			{"zh-Hant", "Traditional Chinese"},
			{"th", "Thai"},
			{"ms", "Malay"},
			{"id", "Indonesian"},
			{"vi", "Vietnamese"},
			{"fr-CA", "Canadian French"},
			{"es-MX", "Mexican Spanish"},
			{"pt-BR", "Brazilian Portuguese"}
		};

		#endregion Languages

		#region Base Config

		/// <summary>
		/// Starts with an empty handler, so SendEventOnConfigChanged can invoke it with no
		/// subscribers and needs no null check.
		/// </summary>
		public static event Action eventOnConfigChanged = delegate { };

		private static String _configFileName = "config.json";

		/// <summary>
		/// The live settings tree. SetValue and TryGetArray lock and write it directly, and restore
		/// or reset replace the whole object.
		/// </summary>
		private static JObject _configJson;

		/// <summary>
		/// Assigning through this setter subscribes the new object's ListChanged to
		/// ConfigJsonOnListChanged, and that subscription is what makes later writes persist to
		/// disk.
		/// </summary>
		private static JObject configJson {
			get { return _configJson; }
			set {
				_configJson = value;
				_configJson.ListChanged += ConfigJsonOnListChanged;
			}
		}

		private static String pathToConfigFolder
		{
			get
			{
				// Resolved on every read, so it follows the current user's application data
				// folder. CreateDefaultConfig creates it when it is absent.
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mivolix", "FastFoto");
			}
		}

		public static String pathToConfig
		{
			get
			{
				return Path.Combine(pathToConfigFolder, _configFileName);
			}
		}

		/// <summary>
		/// Snapshot taken by CreateRestorePoint, and null until then. SetValue can patch single
		/// keys into it, so chosen values survive a later RestoreFromLastPoint.
		/// </summary>
		private static JToken _configRestorationPoint;

		//Restoration Points
		public static bool isConfigChanged
		{
			get
			{
				// Structural comparison, so a value that is set and then set back counts as
				// unchanged. With no snapshot taken yet, any loaded object compares unequal.
				bool isEqual = JToken.DeepEquals(configJson, _configRestorationPoint);
				return !isEqual;
			}
		}

		public static void Init() {
			try
			{
				// FileInfo.Length throws when the file does not exist, so a first run lands in the
				// catch and gets a default config. A file over 1 MiB (1,048,576 bytes) is replaced
				// rather than parsed.
				if (new FileInfo(pathToConfig).Length > 1024 * 1024)
				{
					CreateDefaultConfig();
				}
				else
				{
					configJson = JObject.Parse(File.ReadAllText(pathToConfig));
				}
			}
			catch (Exception e)
			{
                // A parse error also lands here, so a corrupt file is overwritten with an empty
                // object and every setting falls back to its default on first read.
                Log.Debug("config", "Error reading from {0}. Message = {1}.", pathToConfig, e.Message);
				CreateDefaultConfig();
			}
			configJson.ListChanged += ConfigJsonOnListChanged;
		}

		/// <summary>
		/// DeepClone makes the snapshot independent of later edits to the live object, so
		/// RestoreFromLastPoint and isConfigChanged compare against the state at this call.
		/// </summary>
		public static void CreateRestorePoint() {
			Log.Debug("config", "Creating restoration point");
			_configRestorationPoint = configJson.DeepClone();
		}

		/// <summary>
		/// Requires a prior CreateRestorePoint. When the live object still equals the snapshot it
		/// does nothing. Otherwise it rebuilds the live object from the snapshot, writes it to disk
		/// and raises eventOnConfigChanged once.
		/// </summary>
		public static void RestoreFromLastPoint()
		{
            Log.Debug("config", "Config Restored");
			if(isConfigChanged)
			{
                Log.Debug("config", "Restoring config from last saved point");

				// just using the same object will not trigger event
				lock (_configJson) {
					configJson = JObject.FromObject(_configRestorationPoint);
					configJson.ListChanged += ConfigJsonOnListChanged;
				}
				// The file is written explicitly because replacing the whole object raises no
				// ListChanged on the new one.
				SaveConfig();
				SendEventOnConfigChanged();
			}
		}

		/// <summary>
		/// Replaces the live object with an empty one and saves it, so every property returns its
		/// default on its next read. No eventOnConfigChanged is raised, and any restore point is
		/// left as it is.
		/// </summary>
		public static void ResetConfig() {
            Log.Debug("config_manager", "Config Reset");
			CreateDefaultConfig();
			// CreateDefaultConfig skips the setter's subscription, as in Init.
			configJson.ListChanged += ConfigJsonOnListChanged;
			SaveConfig();
		}

		/// <summary>
		/// Runs all subscribers synchronously on the calling thread. SetValue calls this while it
		/// still holds its lock.
		/// </summary>
		private static void SendEventOnConfigChanged() {
            Log.Debug("config", "Sending eventOnConfigChanged");
			eventOnConfigChanged();
		}

		/// <summary>
		/// Writes the whole object as indented JSON and replaces the file. It is called after each
		/// top-level change and after a restore or reset.
		/// </summary>
		private static void SaveConfig() {
			File.WriteAllText(pathToConfig, configJson.ToString());
		}

		/// <summary>
		/// Ensures the folder exists, writes "{}" to the file and parses it back into _configJson.
		/// It assigns the field, not the property, so callers subscribe ListChanged themselves. A
		/// failed write or read is only logged.
		/// </summary>
		private static void CreateDefaultConfig() {
            Log.Debug("config", "Creating default config");
			if (!Directory.Exists(pathToConfigFolder)) {
				Directory.CreateDirectory(pathToConfigFolder);
			}
			try {
				File.WriteAllText(pathToConfig, "{}");
			} catch (Exception e) {
				Log.Debug("config", "Could not create default config! Exception message: \"{0}\"", e.Message);
			}
			try {
				_configJson = JObject.Parse(File.ReadAllText(pathToConfig));
			} catch (Exception e) {
				Log.Debug("config", "Could not read text from created default config! Error message: \"{0}\"", e.Message);
			}
		}

		/// <summary>
		/// When something changed - just resave it
		/// </summary>
		private static void ConfigJsonOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs) {
			// JObject raises ListChanged when a top-level property is added, replaced or removed,
			// so each SetValue call reaches this handler and rewrites the file.
			SaveConfig();
		}

		/// <summary>
		/// Returns the stored value converted to TValue, or defaultValue when the key is missing or
		/// cannot be converted; in both of those cases the default is written back (saving the
		/// file) without notifying observers. Only FormatException is handled, so other conversion
		/// errors reach the caller. Example: a stored "scanned_photos_count" of "abc" read as int
		/// gives 0 and stores 0.
		/// </summary>
		private static TValue TryGetValue<TValue>(string key, TValue defaultValue) {
			var value = defaultValue;
			JToken token;
			if (configJson.TryGetValue(key, out token)) {
				try {
					value = token.Value<TValue>();
				} catch (FormatException) {
					SetValue(key, defaultValue, shouldNotifyConfigObservers:false);
				}
			} else {
				SetValue(key, defaultValue, shouldNotifyConfigObservers: false);
            }

			return value;
		}

		/// <summary>
		/// Stores the value under key as a JToken, which triggers the disk save through
		/// ListChanged. It then optionally copies the new value into the restore point, if one
		/// exists, and raises eventOnConfigChanged.
		/// </summary>
		private static void SetValue(string key, object value, bool shouldNotifyConfigObservers = true, bool shouldSaveToRestorationPoint = false) {
			lock (_configJson) {
				// Values of keys ending in "_token" are masked in the log.
				var loggedValue = key != null && key.EndsWith("_token") ? (object)"***" : value;
                Log.Debug("config", "Setting config value: key '{0}', value '{1}'.", key, loggedValue);
				JToken jToken = JToken.FromObject(value);
				_configJson[key] = jToken;

				if (shouldSaveToRestorationPoint)
					if (_configRestorationPoint !=null)
					_configRestorationPoint[key] = jToken;

				if (shouldNotifyConfigObservers) {
					SendEventOnConfigChanged();
				}
			}
		}

		/// <summary>
		/// Reads a JSON array under key and converts each element. A missing key, or an element
		/// that fails conversion with a FormatException, writes defaultArray back without
		/// notifying. The cast throws if the key holds something other than an array.
		/// </summary>
		private static TValue[] TryGetArray<TValue>(string key, TValue[] defaultArray) {
			var value = defaultArray;
			var array = (JArray)_configJson.SelectToken(key);
			if (array != null) {
				try {
					value = array.Select(element => element.Value<TValue>()).ToArray();
				} catch (FormatException) {
					SetValue(key, defaultArray, shouldNotifyConfigObservers: false);
				}
			} else {
				SetValue(key, defaultArray, shouldNotifyConfigObservers: false);
			}

			return value;
		}

		/// <summary>
		/// Checks presence only. Unlike TryGetValue, it writes no default, so callers can test
		/// whether a key was ever stored.
		/// </summary>
		private static bool HasKey(string key) {
			JToken token;
			return configJson.TryGetValue(key, out token);
		}

		#endregion

		#region SHOULD SAVE PHOTOS TO APPLE PHOTOS
		public static bool shouldSavePhotosToApplePhotos
		{
			get { return TryGetValue<bool>("should_save_photos_to_apple_photos", false); }
			set { SetValue("should_save_photos_to_apple_photos", value, shouldNotifyConfigObservers: false); }
		}
		#endregion

		#region MAC OS VERSION 
		public static int prevUsedMacOsVersion
		{
			get { return TryGetValue<int>("mac_os_version", 0); }
			set { SetValue("mac_os_version", value, shouldNotifyConfigObservers: false); }
		}
		#endregion

		#region WAS NOTIFICATION REINSTALL APP SHOWN
		public static bool wasNotificationReinstallShown
		{
			get { return TryGetValue<bool>("was_notification_reinstall_shown", false); }
			set { SetValue("was_notification_reinstall_shown", value, shouldNotifyConfigObservers: false); }
		}
		#endregion

		#region SHOULD SHOW CURRENT FILE NAME
		public static bool shouldShowViewNameFile
		{
			get { return TryGetValue<bool>("should_show_view_name_file", true); }
			set { SetValue("should_show_view_name_file", value, shouldNotifyConfigObservers: false); }
		}
		#endregion




		/// <summary>
		/// Falls back to a subfolder of the user's Pictures folder and stores that default on first
		/// read. The folder is created on every read when missing; a creation failure is logged and
		/// the path is still returned.
		/// </summary>
		public static string rootPathToSavePhoto {
			get {
				var defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "FastFoto");
				var path = TryGetValue("path_to_save_photo", defaultPath);
				try {
					if (!Directory.Exists(path)) {
						Directory.CreateDirectory(path);
					}
				} catch (Exception e) {
					Log.Debug("config", "Exception during creating folder {0}. Message: {1}", path, e.Message);
				}
				return path;
			}
		}

		public static string actualPathToSavePhoto {
			get {
				string path = rootPathToSavePhoto;
				// A subfolder is added only when the option is on and a year or subject is set; a
				// month alone does not count. Example: year "1990", month "july" and subject
				// "Beach" give root/1990_<localized july>_Beach.
				bool isOnlyDefault = string.IsNullOrEmpty(photoPrefixSubject) && string.IsNullOrEmpty(photoPrefixYear);
				if(shouldCreateCustomSubfolder && !isOnlyDefault)
				{
					path = Path.Combine(path, actualPhotoPrefixName);
				}

				return path;
			}
		}

		public static string folderPathPreview
		{
			// The default is computed from the current save path only while the key is missing,
			// and it is then stored. Later changes to the save path do not change this value until
			// it is set.
			get { return TryGetValue("folder_path_preview", actualPathToSavePhoto); }
			set { SetValue("folder_path_preview", value); }

		}

		public static string appVersion
		{
			get { return TryGetValue("app_version", "1.0.0"); }
			set { SetValue("app_version", value); }
		}

		public static string language
		{
			get {
				// Reads the system's first preferred language rather than the stored "language"
				// key. An exact match such as "fr-CA" gives "Canadian French". Otherwise the first
				// two characters are tried, so "de-AT" gives "German"; anything else gives
				// "English".
				var currentCulture = NSLocale.PreferredLanguages[0];
				var language = string.Empty;
				if (!languageInfo.TryGetValue(currentCulture, out language) && !languageInfo.TryGetValue(currentCulture.Substring(0, 2), out language)) {
					language = "English";
				}

				return language;
			}
			set { SetValue("language", value); }
		}

		public static bool isRtoLLanguage
		{
			// Compares display names, so it depends on the spellings used in languageInfo.
			get { return (language == "Arabic") || (language == "Hebrew"); }
		}

		public static string languageAbbreviation {
			get {
				// Maps the display name back to a code through LocalizationManager's table, and
				// uses "en" when the name is not listed there.
				if (LocalizationManager.dictLanguageAbbreviations.ContainsKey(language))
					return LocalizationManager.dictLanguageAbbreviations[language];
				return "en";
			}
		}

		public static bool isAutoEnhance
		{
			get { return TryGetValue("auto_enchance", true); }
			set { SetValue("auto_enchance", value); }
		}

		public static bool shouldRestoreFadedColor
		{
			get { return TryGetValue("should_restore_faded_color", false); }
			set { SetValue("should_restore_faded_color", value); }
		}

		public static bool shouldRemoveRedEyes
		{
			get { return TryGetValue("should_remove_red_eyes", false); }
			set { SetValue("should_remove_red_eyes", value); }
		}

		public static bool hasEnchancement {
			get {
				// True on a fresh config, because auto enhancement defaults to on.
				return isAutoEnhance || shouldRemoveRedEyes || shouldRestoreFadedColor;
			}
		}

		public static bool shouldSaveOrig {
			get {
				// False only when some enhancement is on and enhancements are applied to the
				// original. For example, auto enhance on with apply-to-original off gives true.
				return !hasEnchancement || !shouldApplyEnchancementsToOriginal;
			}
		}

		public static bool shouldScanInHighResolution
		{
			get { return TryGetValue("should_scan_high_resolution", false); }
			set { SetValue("should_scan_high_resolution", value); }
		}

		public static bool shouldScanPhotoBack
		{
			get { return TryGetValue("should_scan_photo_back", false); }
			set { SetValue("should_scan_photo_back", value); }
		}

		public static bool shouldReduceWhiteStreaks
		{
			get { return TryGetValue("should_reduce_white_streaks", false); }
			set { SetValue("should_reduce_white_streaks", value); }
		}

		public static bool mustCheckFirmwareVersion
		{
			get { return TryGetValue("must_check_firmware_version", true); }
			set { SetValue("must_check_firmware_version", value); }
		}

		public static bool shouldApplyEnchancementsToOriginal
		{
			get { return TryGetValue("apply_enchancements_to_original", false); }
			set { SetValue("apply_enchancements_to_original", value); }
		}

		/// <summary>
		/// Fallbacks for the two enum settings below, which are stored as their member names.
		/// </summary>
		private static ScanSensitivity _defaultScanSensitivity = ScanSensitivity.Low;
		private static PushButtonProgram _defaultPushButtonProgram = PushButtonProgram.MivolixFastFoto;
		public static ScanSensitivity blankPageRemovalScanSensitivity {
			get {
				var sensitivity = _defaultScanSensitivity;
				// The stored string is the enum member name. When the key is absent, the default
				// name is written back.
				Enum.TryParse(TryGetValue("blank_page_removal_sensitivity", _defaultScanSensitivity.ToString()), out sensitivity);
				return sensitivity;
			}
			set { SetValue("blank_page_removal_sensitivity", value.ToString()); }
		}

        public static string currentPhotoViewer {
			// The default comes from PhotoViewersConductor and is stored on first read; changes do
			// not notify observers.
			get { return TryGetValue("current_photo_viewer", PhotoViewersConductor.GetDefaultViewerName()); }
			set { SetValue("current_photo_viewer", value, shouldNotifyConfigObservers:false); }
		}

		public static string twainID {
			get { return TryGetValue("twain_id", "MIVOLIX FF-640");  }
			set { SetValue("twain_id", value); }
		}

		/// <summary>
		/// Reports whether the key exists. Reading twainID once stores its default, and after that
		/// this is true.
		/// </summary>
		public static bool HasTwainID {
			get { return HasKey("twain_id"); }
		}

		public static string ipAddress {
			get { return TryGetValue("ipaddress", "LOCAL"); }
			set { SetValue("ipaddress", value); }
		}

		public static bool isPoraloidPhoto {
			get { return TryGetValue("is_polaroid_photo", false); }
			set { SetValue("is_polaroid_photo", value); }
		}

		public static bool isPanoramaPhoto {
			get { return TryGetValue("is_panorama_photo", false); }
			set { SetValue("is_panorama_photo", value); }
		}

		public static bool isUnevennessCorrection {
			get { return TryGetValue("is_UnevennessCorrection", true); }
			set { SetValue("is_UnevennessCorrection", value); }
		}

		public enum FileType {
			NONE, JPEG, TIFF
		}

		/// <summary>
		/// Stored as the member name. An unparsable value gives JPEG, while a stored "NONE" parses
		/// as NONE and fileExtension then still yields ".jpg".
		/// </summary>
		public static FileType fileType {
			get {
				var defaultFileTypeName = Enum.GetName(typeof(FileType), FileType.JPEG);
				var storedFileTypeName = TryGetValue("file_type", defaultFileTypeName);
				FileType parsedFileType;
				var isOK = Enum.TryParse(storedFileTypeName, out parsedFileType);
				if (!isOK) parsedFileType = FileType.JPEG;
				return parsedFileType;
			}
			set {
				SetValue("file_type", Enum.GetName(typeof(FileType), value));
			}
		}

		public static string fileExtension {
			get {
				// Only TIFF maps to ".tif"; JPEG and NONE both give ".jpg".
				switch (fileType) {
				case FileType.TIFF: return ".tif";
				default: return ".jpg";
				}
			}
		}

		public static string postfixOriginalWithExtension {
			get {
				return fileExtension;
			}
		}

		/// <summary>
		/// For TIFF, the original ends in ".tif", the enhanced copy in "_a.tif" and the back side
		/// in "_b.tif".
		/// </summary>
		public static string postfixEnhancedWithExtension {
			get {
				return "_a" + fileExtension;
			}
		}

		public static string postfixBacksideWithExtension {
			get {
				return "_b" + fileExtension;
			}
		}

        public static bool TrySetPathToSavePhoto(string path)
        {
            // Accepts only a folder that FileUtility reports as writable: it stores it, notifies
            // observers and creates the current subfolder beneath it. Otherwise it shows a
            // localized error and leaves the stored path unchanged. Returns whether the path was
            // taken.
            bool isSelected = FileUtility.IsDirectoryWritable(path);
            if (isSelected) {
                Log.Debug("config", "Setuping new path to save photos: {0}", path);
                SetValue("path_to_save_photo", path);
                if(!Directory.Exists(actualPathToSavePhoto))
                    Directory.CreateDirectory(actualPathToSavePhoto);
            }
            else
                ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("error_choose_right_folder"));
            return isSelected;
		}

		/// <summary>
		/// Tries Pictures/FastFoto first, then FastFoto0, FastFoto1 and so on, and takes the first
		/// writable one. It stops at the first candidate that does not exist yet: if that one cannot
		/// be created, no later one can, and then no path is set.
		/// </summary>
		public static void ResetPathToSavePhoto() {
			Log.Debug("config", "Resetting path save photos.");
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "FastFoto");
			if (!FileUtility.IsDirectoryWritable(path)) {
				var i = 0;
				// Skips numbered folders that exist but are not writable, and stops at the first
				// one that is writable or absent.
				while (Directory.Exists(path + i) && !FileUtility.IsDirectoryWritable(path + i)) {
					i++;
				}
				path = path + i;
			}
			if (FileUtility.IsDirectoryWritable(path)) {
				TrySetPathToSavePhoto(path);
			}
		}


		#region Prefix Name File
		/// <summary>
		/// Reads the stored base name, cuts it to ConfigConstant.filePrefixMaxLength and removes
		/// ":", "/" and "\". When either step changes it, the cleaned name is written back through
		/// the setter, so the stored value repairs itself. Example: "My:Photos/" is stored back as
		/// "MyPhotos".
		/// </summary>
		public static string defaultPhotoPrefixName
		{
			get
			{
				var prefixName = TryGetValue("photo_prefix_name", "FastFoto");
				if (prefixName.Length > ConfigConstant.filePrefixMaxLength)
				{
					prefixName = prefixName.Substring(0, ConfigConstant.filePrefixMaxLength);
					defaultPhotoPrefixName = prefixName;
				}
				var newPrefixName = StringUtility.RemoveAllSubstrings(prefixName, new string[] { ":", "/", "\\" });
				if (newPrefixName != prefixName)
				{
					prefixName = newPrefixName;
					defaultPhotoPrefixName = prefixName;
				}
				return prefixName;
			}
			set
			{
				var message = string.Format("Setuping new photo prefix name: {0}", value);
				// Applies the same truncation and character removal as the getter before storing,
				// and the log notes the result when the value was altered.
				var newValue = value.Length > ConfigConstant.filePrefixMaxLength ? value.Substring(0, ConfigConstant.filePrefixMaxLength) : value;
				newValue = StringUtility.RemoveAllSubstrings(newValue, new string[] { ":", "/", "\\" });
				if (newValue != value)
				{
					message += string.Format(". After validating value is: {0}", newValue);
				}
				Log.Debug("config", message);
				SetValue("photo_prefix_name", newValue);
			}
		}

		/// <summary>
		/// A year gives the year followed by the localized month and the subject, joined by "_". A
		/// subject alone gives the subject, and otherwise the base prefix is used. Example: year
		/// "1990", no month and subject "Trip" give "1990_Trip".
		/// </summary>
		public static string actualPhotoPrefixName
		{
			get
			{
				string actualName;
				if (!string.IsNullOrEmpty(photoPrefixYear))
				{
					actualName = photoPrefixYear;
					if (!string.IsNullOrEmpty(photoPrefixMonth))
						actualName += ("_" + LocalizationManager.GetLocalizedString(photoPrefixMonth));
					if (!string.IsNullOrEmpty(photoPrefixSubject))
						actualName += ("_" + photoPrefixSubject);
				}
				else if (!string.IsNullOrEmpty(photoPrefixSubject))
				{
					actualName = photoPrefixSubject;
				}
				else
				{
					actualName = defaultPhotoPrefixName;
				}
				return actualName;
			}
		}

		public static string photoPrefixSubject
		{
			get { return TryGetValue("photo_prefix_subject", string.Empty); }
			set
			{
				var message = string.Format("Setuping new photo prefix subject: {0}", value);
				// Cuts to ConfigConstant.subjectMaxLength first, then turns spaces into
				// underscores and removes ":", "/" and "\". Example, within the limit: "Summer
				// trip: 1990" becomes "Summer_trip_1990".
				var newValue = value.Length > ConfigConstant.subjectMaxLength ? value.Substring(0, ConfigConstant.subjectMaxLength) : value;
				newValue = StringUtility.RemoveAllSubstrings(newValue.Replace(" ", "_"), new string[] { ":", "/", "\\" });
				if (newValue != value)
				{
					message += string.Format(". After validating value is: {0}", newValue);
				}
				Log.Debug("config", message);
				SetValue("photo_prefix_subject", newValue);
			}
		}
		public static string[] photoPrefixCustomSubjects
		{
			// Most recent first, with at most 20 entries, as kept by SavePhotoPrefixCustomSubject.
			get { return TryGetArray("photo_prefix_custom_subjects", new string[] { }); }
		}


		public static string photoPrefixYear
		{
			get { return TryGetValue("photo_prefix_year", String.Empty); }
			set
			{
				// Stored without notifying. RecalculateDateTag then updates date_tag, and the
				// dateTag setter does notify observers.
				SetValue("photo_prefix_year", value, shouldNotifyConfigObservers: false);
				RecalculateDateTag();
			}
		}
		public static string[] photoPrefixCustomYears
		{
			get { return TryGetArray("photo_prefix_custom_years", new string[] { }); }
		}


		public static string photoPrefixMonth
		{
			get { return TryGetValue("photo_prefix_month", String.Empty); }
			set
			{
				// Same pattern as the year: stored silently, then the date tag is recomputed and
				// that write notifies.
				SetValue("photo_prefix_month", value, shouldNotifyConfigObservers: false);
				RecalculateDateTag();
			}
		}

		/// <summary>
		/// Last counter per file prefix, stored as a JSON array of key/value pairs; a missing array
		/// is created empty. The 100 is only the initial list capacity, and the count limit is
		/// applied in SetFilePrefixLastNumber.
		/// </summary>
		private static List<KeyValuePair<string, int>> savedFilePrefixNames
		{
			get
			{
				const uint maxItemsToSave = 100;
				var sizeLimitedList = new List<KeyValuePair<string, int>>((int)maxItemsToSave);

				var jArray = (JArray)_configJson.SelectToken("saved_file_prefix_names");
				if(jArray != null)
				{
					sizeLimitedList = jArray.ToObject<List<KeyValuePair<string, int>>>();
				}
				else
				{
					SetValue("saved_file_prefix_names", sizeLimitedList, shouldNotifyConfigObservers:false);
				}
				return sizeLimitedList;
			}
		}

		/// <summary>
		/// Appends without a duplicate check or size limit, and does not notify observers.
		/// </summary>
		public static void SavePhotoPrefixCustomYear(string year)
		{
			var customYears = new List<string>(photoPrefixCustomYears);
			customYears.Add(year);
			SetValue("photo_prefix_custom_years", customYears.ToArray(), shouldNotifyConfigObservers: false);
		}

		/// <summary>
		/// Puts the new subject first and trims the tail to 20. With 20 stored, a 21st insert drops
		/// the last, oldest entry; a repeated subject is stored again.
		/// </summary>
		public static void SavePhotoPrefixCustomSubject(string subject)
		{
			const int NUM_OF_STORED_BUTTONS = 20;

			var buttons = new List<string>(photoPrefixCustomSubjects);
			buttons.Insert(0, subject);

			while (buttons.Count > NUM_OF_STORED_BUTTONS)
				buttons.RemoveAt(NUM_OF_STORED_BUTTONS);

			SetValue("photo_prefix_custom_subjects", buttons.ToArray(), shouldNotifyConfigObservers: false);
		}

		/// <summary>
		/// An existing prefix is updated in place and keeps its position. A new prefix is appended,
		/// and when the list already holds ConfigConstant.maxCountSavedFilePrefixNames entries, the
		/// first entry (the earliest added) is dropped first. The list is written back without
		/// notifying.
		/// </summary>
		public static void SetFilePrefixLastNumber(string prefix, int count)
		{
			var prefixesList = savedFilePrefixNames;

			var index = prefixesList.FindIndex(o => o.Key == prefix);
			if (index < 0)
			{
				if (prefixesList.Count == ConfigConstant.maxCountSavedFilePrefixNames)
				{
					var itemToRemove = prefixesList.FirstOrDefault();
					prefixesList.Remove(itemToRemove);
				}
				prefixesList.Add(new KeyValuePair<string, int>(prefix, count));
			}
			else
			{
				prefixesList[index] = new KeyValuePair<string, int>(prefix, count);
			}
			SetValue("saved_file_prefix_names", prefixesList, false);
		}

		/// <summary>
		/// An unknown prefix yields the default pair, so the result is 0.
		/// </summary>
		public static int GetFilePrefixLastNumber(string prefix)
		{
			var prefixesList = savedFilePrefixNames;
			var pair = prefixesList.FirstOrDefault(o => o.Key == prefix);
			return pair.Value;
		}

		/// <summary>
		/// The month and year setters each rerun RecalculateDateTag. With the year emptied, that
		/// already sets dateTag to null, and the last line sets it to null again.
		/// </summary>
		public static void ClearCustomPrefixData()
		{
			var empty = string.Empty;
			photoPrefixSubject = empty;
			photoPrefixMonth = empty;
			photoPrefixYear = empty;
			dateTag = null;
		}

		/// <summary>
		/// Lower-case month and season names mapped to month numbers; each season maps to one fixed
		/// month as listed. The lookup is case-sensitive.
		/// </summary>
		public static Dictionary<string, int> dictMonthsNameToNumber = new Dictionary<string, int>
		{
			{"january", 1}, {"february", 2}, {"march", 3}, { "april", 4},
			{"may", 5}, {"june", 6}, {"july", 7}, {"august", 8},
			{"september", 9}, {"october", 10}, {"november", 11}, {"december", 12},
			{"spring", 4}, {"summer", 7}, {"autumn", 10 }, {"winter", 1 }
		};

		/// <summary>
		/// Stored as a short date string in the current culture, or "none"; anything that does not
		/// parse reads as null. Unlike the time settings further down, it does not use the
		/// invariant culture, and its setter notifies observers.
		/// </summary>
		public static DateTime? dateTag
		{
			get
			{
				DateTime dateTag;
				string value = TryGetValue("date_tag", "none");
				if (!DateTime.TryParse(value, out dateTag))
				{
					return null;
				}
				return dateTag;
			}
			set
			{
				if (value == null)
				{
					SetValue("date_tag", "none");
				}
				else
				{
					SetValue("date_tag", value.Value.ToShortDateString());
				}
			}
		}

		/// <summary>
		/// Builds the first day of the chosen month from the first four characters of the year,
		/// using January when no month is set. Example: year "1990s" and month "summer" give
		/// 1990-07-01. A year shorter than four characters, a non-numeric start or an unknown month
		/// name throws. The catch then clears year and month, whose setters run this method again
		/// and set dateTag to null.
		/// </summary>
		private static void RecalculateDateTag()
		{
			if (!string.IsNullOrEmpty(photoPrefixYear))
			{
				try
				{
					var parsedYear = int.Parse(photoPrefixYear.Substring(0, 4));
					var monthNumber = string.IsNullOrEmpty(photoPrefixMonth) ? 1 : dictMonthsNameToNumber[photoPrefixMonth];
					dateTag = new DateTime(parsedYear, monthNumber, 1);
				}
				catch (Exception e)
				{
					Log.Debug("config", "Exception has occurred during recalculating date tag. Message: {0}", e.Message);
					photoPrefixMonth = photoPrefixYear = string.Empty;
				}
			}
			else
			{
				dateTag = null;
			}
		}

		public static string[] arrayPhotoTags
		{
			get
			{
				// Splits the subject on "_" into at most 100 parts, drops blank parts and trims
				// stray underscores. Example: "Beach__Kids_" gives ["Beach", "Kids"].
				var tags = photoPrefixSubject.Split(new char[] { '_' }, 100);
				return tags.Where(xTag => !string.IsNullOrEmpty(xTag.Trim())).Select(xTag => xTag.Trim(new char[] { '_' })).ToArray();
			}
		}

		public static bool shouldCreateCustomSubfolder
		{
			get { return TryGetValue("should_create_custom_subfolder", true); }
			set { SetValue("should_create_custom_subfolder", value); }
		}

		public static string filenameExample
		{
			get
			{
				// Sample name for the base prefix alone, for example "<prefix>_0001_a.jpg" when
				// enhancements are on.
				var fileName = defaultPhotoPrefixName;
				fileName = AppendExtension(fileName);
				return fileName;
			}
		}

		/// <summary>
		/// With no year and no subject, it formats the localized "preview_default" text with
		/// filenameExample. Otherwise it joins year, localized month and subject with "_", trims
		/// the trailing "_" and appends the sample counter and extension. Example: year "1990",
		/// subject "Trip", JPEG and auto enhance give the localized label followed by
		/// "1990_Trip_0001_a.jpg".
		/// </summary>
		public static string labelTextFilenameExample
		{
			get
			{
				var year = photoPrefixYear;
				var subject = photoPrefixSubject;
				var onlyDefault = string.IsNullOrEmpty(subject) && string.IsNullOrEmpty(year);

				var nameText = string.Empty;
				if (onlyDefault)
				{
					var key = "preview_default";
					nameText = String.Format(LocalizationManager.GetLocalizedString(key), filenameExample);
				}
				else
				{
					var forText = string.Empty;
					if (!string.IsNullOrEmpty(year))
					{
						forText += (year + "_");
						if (!string.IsNullOrEmpty(photoPrefixMonth))
							forText += (LocalizationManager.GetLocalizedString(photoPrefixMonth) + "_");
					}
					if (!string.IsNullOrEmpty(subject))
						forText += (subject + "_");

					forText = forText.TrimEnd('_');

					forText = AppendExtension(forText);

					var key = "label_file_name_preview";
					nameText = LocalizationManager.GetLocalizedString(key) + " " + (forText);
				}
				return nameText;
			}
		}

		/// <summary>
		/// Appends the sample counter, with "_a" when any enhancement is on, and then the current
		/// extension. An empty name gets no leading underscore, so "" becomes "0001.jpg" when
		/// enhancements are off.
		/// </summary>
		private static string AppendExtension(string name)
		{
			string fileName = name;
			var extension = fileExtension;
			if (hasEnchancement)
			{
				fileName += string.IsNullOrEmpty(fileName) ? "0001_a" : "_0001_a";
			}
			else
			{
				fileName += string.IsNullOrEmpty(fileName) ? "0001" : "_0001";
			}

			fileName += extension;
			return fileName;
		}
		#endregion

		#region Properties

		public static bool isConfigurationCompleted
		{
			get { return TryGetValue("is_configuration_completed", false); }
			set { SetValue("is_configuration_completed", value); }
		}

		public static PushButtonProgram bindedPushButtonProgram
		{
			get
			{
				var program = _defaultPushButtonProgram;
				Enum.TryParse(TryGetValue("binded_push_button_program", _defaultPushButtonProgram.ToString()), out program);
				return program;
			}
			set
			{
				// Only a real change shows the localized confirmation naming the new program and
				// then stores its member name; assigning the current value does nothing.
				if (value != bindedPushButtonProgram)
				{
					ErrorMessageDialog.ErrorMessageDialog.Show(string.Format(LocalizationManager.GetLocalizedString("scan_button_confirmation"), GetNameForPushButtonProgram(value)));
					SetValue("binded_push_button_program", value.ToString());
				}
			}
		}

		/// <summary>
		/// Maps each program to its display name; any value without its own case gets the fallback
		/// name.
		/// </summary>
		public static string GetNameForPushButtonProgram(PushButtonProgram program)
		{
			var result = string.Empty;
			switch (program)
			{
				case PushButtonProgram.MivolixFastFoto:
					result = "MIVOLIX FastFoto";
					break;
				case PushButtonProgram.MivolixDocumentCapturePro:
					result = "MIVOLIX Document Capture";
					break;
				case PushButtonProgram.MivolixScan:
					result = "Mivolix Scan 2";
					break;
				default:
					result = "MIVOLIX Fast Foto";
					break;
			}
			return result;
		}

		public static DateTime installationTime
		{
			get
			{
				// Parsed with the invariant culture. When the key is missing, TryGetValue stores
				// the current time as the default, so the first read records it.
				DateTime outDateTime = DateTime.Now;
				var time = TryGetValue("installation_time", DateTime.Now.ToString(CultureInfo.InvariantCulture));
				DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out outDateTime);
				return outDateTime;
			}
		}

		public static int socketPort
		{
			// Write-only; TryGetSocketPort reads this value back.
			set { SetValue("socket_port", value); }
		}

		public static int scannedPhotosCount
		{
			get { return TryGetValue("scanned_photos_count", 0); }
			set { SetValue("scanned_photos_count", value); }
		}

		public static DateTime? timeStartScanning
		{
			get
			{
				DateTime outDateTime;
				var value = TryGetValue("start_scanning_time", "none");
				// Stored with the invariant culture, or as "none" for null. The setter copies it
				// into the restore point, so a later RestoreFromLastPoint does not roll it back.
				if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out outDateTime))
				{
					return null;
				}

				return outDateTime;
			}

			set
			{
				var time = value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : "none";
				SetValue("start_scanning_time", time, shouldNotifyConfigObservers: false, shouldSaveToRestorationPoint: true);
			}
		}

		/// <summary>
		/// A single supported device entry; the property below hands out this same array.
		/// </summary>
		private static ScannerRegistryInfo[] _supportedDevicesInfo = new ScannerRegistryInfo[] {
			new ScannerRegistryInfo(0x04B8, 0x015F, "ES012B")
		};
		public static ScannerRegistryInfo[] supportedDevicesInfo {
			get {
				return _supportedDevicesInfo;
			}
		}

		public static DateTime? GetLastTimeNotificationWasShown(string notificationKey)
		{
			DateTime? value = null;
			// HasKey is checked first so that an unknown key is not written with an empty default.
			// A stored value that does not parse with the invariant culture gives null.
			if (HasKey(notificationKey))
			{
				DateTime outDateTime;
				var strValue = TryGetValue(notificationKey, string.Empty);
				if (DateTime.TryParse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out outDateTime))
				{
					value = outDateTime;
				}
			}
			return value;
		}

		public static void SetLastTimeNotificationWasShown(DateTime lastTime, string notificationKey)
		{
			// Stored with the invariant culture, matching the parse above, and it notifies
			// observers.
			SetValue(notificationKey, lastTime.ToString(CultureInfo.InvariantCulture));
		}

		public static void TrySaveInstallationTime()
		{
			// Records the current time once; later calls keep the first value.
			if (!HasKey("installation_time"))
				SetValue("installation_time", DateTime.Now.ToString(CultureInfo.InvariantCulture));
		}


		#endregion

		#region SocketPort

		public static bool TryGetSocketPort(out int port)
		{
			bool result = false;
			port = 0;
			try
			{
				// Returns true with the stored port or, when the value is missing or non-numeric,
				// the default that TryGetValue also stores. It returns false with port 0 only if
				// the read throws.
				port = TryGetValue<int>("socket_port", 13300);
				result = true;
			}
			catch (Exception e)
			{
				Log.Debug("config", "Cannot read socket port from config. Exception message: \"{0}\".", e.Message);
			}
			return result;
		}

		#endregion

		#region Cloud Services

		//
		//DropBox Services
		//
		public static bool shouldDropboxSynchronizeOriginal
		{
			get { return TryGetValue("should_dropbox_synchronize_original", false); }
			// The sync and import flags are set through the private helpers below, which always
			// notify observers and copy into the restore point only when asked.
			set { SetShouldDropboxSynchronizeOriginal(value); }
		}

		public static bool shouldDropboxSynchronizeEnchancement
		{
			get { return TryGetValue("should_dropbox_synchronize_enchancement", true); }
			set { SetShouldDropboxSynchronizeEnchancement(value); }
		}

		public static bool shouldDropboxSynchronizeBacksides
		{
			get { return TryGetValue("should_dropbox_synchronize_backsides", false); }
			set { SetShouldDropboxSynchronizeBacksides(value); }
		}

		public static bool shouldImportAutomaticallyDropbox
		{
			get { return TryGetValue("should_import_automatically_dropbox", true); }
			set { SetShouldImportAutomaticallyDropbox(value); }
		}

		//
		// Google Drive Services
		//
		public static bool isGoogleDriveConfigured
		{
			get { return TryGetValue("is_google_drive_configured", false); }
			// Copied into the restore point, so a later RestoreFromLastPoint keeps this value; the
			// drive folder id, tokens and expiry below do the same.
			set { SetValue("is_google_drive_configured", value, shouldSaveToRestorationPoint: true); }
		}

		public static bool isDropboxConfigured
		{
			get { return TryGetValue("is_dropbox_configured", false); }
			set { SetValue("is_dropbox_configured", value, shouldSaveToRestorationPoint: true); }
		}

		public static bool shouldGoogleDriveSynchronizeOriginal
		{
			get { return TryGetValue("should_google_drive_synchronize_original", false); }
			set { SetShouldGoogleDriveSynchronizeOriginal(value); }
		}

		public static bool shouldGoogleDriveSynchronizeEnchancement
		{
			get { return TryGetValue("should_google_drive_synchronize_enchancement", true); }
			set { SetShouldGoogleDriveSynchronizeEnchancement(value); }
		}

		public static bool shouldGoogleDriveSynchronizeBacksides
		{
			get { return TryGetValue("should_google_drive_synchronize_backsides", false); }
			set { SetShouldGoogleDriveSynchronizeBacksides(value); }
		}

		public static bool shouldImportAutomaticallyGoogleDrive
		{
			get { return TryGetValue("should_import_automatically_google_drive", true); }
			set { SetShouldImportAutomaticallyGoogleDrive(value); }
		}

		public static string googleDriveFastFotoFolderId
		{
			get { return TryGetValue("google_drive_fast_foto_folder_id", string.Empty); }
			set { SetValue("google_drive_fast_foto_folder_id", value, shouldNotifyConfigObservers: false, shouldSaveToRestorationPoint: true); }
		}

		public static string googleDriveAccessToken
		{
			get
			{
				var result = string.Empty;
				// Returns the stored token only while its expiry lies in the future. When it has
				// expired, or no expiry is stored, the stored token is erased (a write that saves
				// the file) and an empty string is returned.
				if (!isGoogleDriveAccessTokenExpired) {
				    result = TryGetValue("google_drive_access_token", string.Empty);
				}
				else {
				    googleDriveAccessToken = string.Empty;
				}
			    return result;
			}
			set { SetValue("google_drive_access_token", value, shouldNotifyConfigObservers: false, shouldSaveToRestorationPoint: true); }
		}

		public static string googleDriveRefreshToken
		{
			get { return TryGetValue("google_drive_refresh_token", string.Empty); }
			set { SetValue("google_drive_refresh_token", value, shouldNotifyConfigObservers: false, shouldSaveToRestorationPoint: true); }
		}

		public static bool isGoogleDriveAccessTokenExpired
		{
			get
			{
				var expiresTimeValid = timeGoogleDriveAccessTokenExpires != null;
				// No parsable expiry counts as expired. CompareTo below 1 means the expiry is at
				// or before now, so a token expiring exactly now already counts as expired.
				var isExpired = expiresTimeValid == false ||
					(expiresTimeValid == true && timeGoogleDriveAccessTokenExpires.Value.CompareTo(DateTime.Now) < 1);
				return isExpired;
			}
		}

		public static DateTime? timeGoogleDriveAccessTokenExpires
		{
			get
			{
				DateTime outDateTime;
				var value = TryGetValue("time_google_drive_access_token_expires", "none");
				if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out outDateTime))
				{
					return null;
				}

				return outDateTime;
			}

			set
			{
				// Stored with the invariant culture, or as "none" for null, matching the parse in
				// the getter.
				var time = value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : "none";
				SetValue("time_google_drive_access_token_expires", time, shouldNotifyConfigObservers: false, shouldSaveToRestorationPoint: true);
			}
		}

		/// <summary>
		/// OAuth client id sent with the authorization and token requests. The default is a
		/// placeholder; the real id is set in config.json.
		/// </summary>
		public static string googleDriveClientId
		{
			get { return TryGetValue("google_drive_client_id", "YOUR_GOOGLE_CLIENT_ID"); }
		}

		/// <summary>
		/// Google's OAuth 2.0 token endpoint, where codes and refresh tokens become access tokens.
		/// </summary>
		public static string googleDriveTokenUrl
		{
			get { return TryGetValue("google_drive_token_url", "https://oauth2.googleapis.com/token"); }
		}

		/// <summary>
		/// Base address of the Drive v3 API (file and folder metadata), without a trailing slash.
		/// </summary>
		public static string googleDriveApiUrl
		{
			get { return TryGetValue("google_drive_api_url", "https://www.googleapis.com/drive/v3"); }
		}

		/// <summary>
		/// Base address of the Drive v3 upload API (file content), without a trailing slash.
		/// </summary>
		public static string googleDriveUploadUrl
		{
			get { return TryGetValue("google_drive_upload_url", "https://www.googleapis.com/upload/drive/v3"); }
		}

		/// <summary>
		/// The address fetched to tell whether the internet can be reached.
		/// </summary>
		public static string internetCheckUrl
		{
			get { return TryGetValue("internet_check_url", "http://www.google.com"); }
		}

		//
		// Facebook Services
		//
		public static string facebookAccessToken
		{
			get
			{
				var result = string.Empty;
				// Same expiry rule as the drive token, but this token and its expiry are not
				// copied into the restore point, and setting the expiry notifies observers.
				if (!isFacebookAccessTokenExpired) {
				    result = TryGetValue("facebook_access_token", string.Empty);
				}
				else {
				    facebookAccessToken = string.Empty;
				}
			    return result;
			}
			set { SetValue("facebook_access_token", value, shouldNotifyConfigObservers: false); }
		}

		public static bool isFacebookAccessTokenExpired
		{
			get
			{
				var expiresTimeValid = timeFacebookAccessTokenExpires != null;
				var isExpired = expiresTimeValid == false ||
					(expiresTimeValid == true && timeFacebookAccessTokenExpires.Value.CompareTo(DateTime.Now) < 1);
				return isExpired;
			}
		}

		public static DateTime? timeFacebookAccessTokenExpires
		{
			get
			{
				DateTime outDateTime;
				var value = TryGetValue("time_facebook_access_token_expires", "none");
				if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out outDateTime))
				{
					return null;
				}

				return outDateTime;
			}

			set
			{
				var time = value == null ? "none" : value.Value.ToString(CultureInfo.InvariantCulture);
				SetValue("time_facebook_access_token_expires", time);
			}
		}

		//
		// Common 
		//
		public static void SaveCloudServicesSettingsToRestorationPoint()
		{
			// Rewrites each of the eight sync and import flags with its current value and copies
			// it into the restore point, so a later RestoreFromLastPoint keeps them. Each call
			// raises eventOnConfigChanged, eight times in all, and reading a missing flag stores
			// its default first.
			SetShouldDropboxSynchronizeOriginal(shouldDropboxSynchronizeOriginal, shouldSaveToRestorationPoint: true);
			SetShouldDropboxSynchronizeEnchancement(shouldDropboxSynchronizeEnchancement, shouldSaveToRestorationPoint: true);
			SetShouldDropboxSynchronizeBacksides(shouldDropboxSynchronizeBacksides, shouldSaveToRestorationPoint: true);
			SetShouldImportAutomaticallyDropbox(shouldImportAutomaticallyDropbox, shouldSaveToRestorationPoint: true);

			SetShouldGoogleDriveSynchronizeOriginal(shouldGoogleDriveSynchronizeOriginal, shouldSaveToRestorationPoint: true);
			SetShouldGoogleDriveSynchronizeEnchancement(shouldGoogleDriveSynchronizeEnchancement, shouldSaveToRestorationPoint: true);
			SetShouldGoogleDriveSynchronizeBacksides(shouldGoogleDriveSynchronizeBacksides, shouldSaveToRestorationPoint: true);
			SetShouldImportAutomaticallyGoogleDrive(shouldImportAutomaticallyGoogleDrive, shouldSaveToRestorationPoint: true);
		}

		/// <summary>
		/// Each helper writes one flag and always notifies. Only
		/// SaveCloudServicesSettingsToRestorationPoint passes true for the restore point.
		/// </summary>
		private static void SetShouldDropboxSynchronizeOriginal(bool value, bool shouldSaveToRestorationPoint = false)
		{
			SetValue("should_dropbox_synchronize_original", value, shouldNotifyConfigObservers: true, shouldSaveToRestorationPoint: shouldSaveToRestorationPoint);
		}

		private static void SetShouldDropboxSynchronizeEnchancement(bool value, bool shouldSaveToRestorationPoint = false)
		{
			SetValue("should_dropbox_synchronize_enchancement", value, shouldNotifyConfigObservers: true, shouldSaveToRestorationPoint: shouldSaveToRestorationPoint);
		}

		private static void SetShouldDropboxSynchronizeBacksides(bool value, bool shouldSaveToRestorationPoint = false)
		{
			SetValue("should_dropbox_synchronize_backsides", value, shouldNotifyConfigObservers: true, shouldSaveToRestorationPoint: shouldSaveToRestorationPoint);
		}

		private static void SetShouldImportAutomaticallyDropbox(bool value, bool shouldSaveToRestorationPoint = false)
		{
			SetValue("should_import_automatically_dropbox", value, shouldNotifyConfigObservers: true, shouldSaveToRestorationPoint: shouldSaveToRestorationPoint);
		}

		private static void SetShouldGoogleDriveSynchronizeOriginal(bool value, bool shouldSaveToRestorationPoint = false)
		{
			SetValue("should_google_drive_synchronize_original", value, shouldNotifyConfigObservers: true, shouldSaveToRestorationPoint: shouldSaveToRestorationPoint);
		}

		private static void SetShouldGoogleDriveSynchronizeEnchancement(bool value, bool shouldSaveToRestorationPoint = false)
		{
			SetValue("should_google_drive_synchronize_enchancement", value, shouldNotifyConfigObservers: true, shouldSaveToRestorationPoint: shouldSaveToRestorationPoint);
		}

		private static void SetShouldGoogleDriveSynchronizeBacksides(bool value, bool shouldSaveToRestorationPoint = false)
		{
			SetValue("should_google_drive_synchronize_backsides", value, shouldNotifyConfigObservers: true, shouldSaveToRestorationPoint: shouldSaveToRestorationPoint);
		}

		private static void SetShouldImportAutomaticallyGoogleDrive(bool value, bool shouldSaveToRestorationPoint = false)
		{
			SetValue("should_import_automatically_google_drive", value, shouldNotifyConfigObservers: true, shouldSaveToRestorationPoint: shouldSaveToRestorationPoint);
		}

		#endregion

	}
}
