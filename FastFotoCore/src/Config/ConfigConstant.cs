/*
 * Holds the fixed values the rest of the program reads: debug switches, length and history limits,
 * device-detection timings, file-name suffixes for saved image variants, help and service
 * addresses, and the string keys under which settings are stored. ConfigConstant is static and
 * made up mostly of compile-time constants, so callers read them without creating anything. Three
 * properties compute their value on every read instead, and urlHelp depends on
 * ConfigManager.language already being set. ConfigKey holds only the key names; no setting values
 * live in it.
 */
using FastFotoCore.Localization;
using System;
using System.IO;
using System.Reflection;

namespace FastFotoCore.Config
{
    //配置常量 - 用于定义和统一管理项目中的全局常量
    public static class ConfigConstant
    {
        //调试开关常量
        public const bool shouldUseTestJob = false;             //是否使用测试任务(调试用)
        /// <summary>
        /// Both switches are compile-time constants, so turning one on needs a rebuild; nothing
        /// here reads a stored setting to change them.
        /// </summary>
        public const bool isScanServiceInDebugMode = false;     //扫描服务是否处于调试模式
        //字符串长度限制
        public const int tagsMaxLength = 255;                   //标签最大长度
        public const int filePrefixMaxLength = 40;              //文件名最大长度
        public const int subjectMaxLength = 40;                 //主题名最大长度
        //历史记录限制
        public const int maxCountSavedFilenameSubjects = 20;    //保存的文件名/主题名历史最大数量
        /// <summary>
        /// The prefix-name history keeps up to 100 entries, five times the 20 kept for file name
        /// and subject history.
        /// </summary>
        public const int maxCountSavedFilePrefixNames = 100;    //保存的文件名前缀历史最大数量
        //设备检测超时设置
        public const int delayDeviceIsNotDetected = 60000;       //设备未检测到时60秒
        public const int delayDeviceDetectionInterval = 1000;    //设备检测间隔1秒
        public const int delayDeviceDetected = 1500;            //设备检测成功后延迟1.5秒
        //图像文件名后缀
        public const string postfixPhotoEnhanced = "_a";        //增强版图像后缀
        public const string postfixPhotoOriginal = "";          //原始图像无后缀
        public const string postfixPhotoBackside = "_b";        //背面图像后缀
        //帮助链接地址
        public static string urlHelp
        {
            get
            {
                string url = "https://files.support.vendor.example/docid/cpd5/cpd50895/index.html";

                // Only the second entry of LocalizationManager.allLanguages switches to the
                // alternate help page; every other language, including the first entry, keeps the
                // default. ConfigManager.language must be non-null here because Equals is called
                // on it, and allLanguages needs at least two entries. The check runs on every
                // read, so the result follows a language change without a restart.
                if (ConfigManager.language.Equals(LocalizationManager.allLanguages[1])) 
                {
                    url = "https://files.support.vendor.example/docid/cpd5/cpd50896/index.html";
                }

                return url;
            }
        }
        public static string urlVideo
        {
            get
            {
                // Unlike urlHelp, this address is the same for every language.
                return "https://vendor.example/support/ff640videolink";
            }
        }
        /// <summary>
        /// Every entry is lowercase with a leading dot, so an exact string comparison against this
        /// list would miss an extension such as .JPG.
        /// </summary>
        public static readonly string[] supportedExtensions = { ".jpg", ".jpeg", ".tif", ".tiff" }; //支持的图像格式
        public static string enhancementServiceExecutablePath //增强服务可执行文件路径
        {
            get
            {
                // Resolved from the entry assembly's folder, so it moves with the install. For an
                // entry assembly in /app/bin, the result is
                // /app/bin/../EnhancementService/EnhancementService: one level up, then into
                // EnhancementService. The path is joined with forward slashes, left unnormalised
                // and given no extension. It needs an entry assembly to exist.
                string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "/../EnhancementService/EnhancementService";
                return path;
            }
        }
        //对外服务链接地址
        public const string urlFastFotoGetStarted = "http://fastfoto.vendor.example/getstarted";           //FastFoto入门指南
        public const string urlFastFotoRegister = "http://fastfoto.vendor.example/register";               //FastFoto注册页面
        public const string urlDropbox = "https://www.dropbox.com/install";                           //Dropbox安装/下载
        public const string urlReceiptOrganizer = "https://receiptorganizer.vendor.example/#/";            //收据整理工具链接
        public const string urlGoogleDrive = "https://drive.google.com";                              //Google Drive官网
        public const string urlSoftwareUpdater = "https://www.vendor.example/cgi-bin/Store/support/supAdvice.jsp?BV_UseBVCookie=yes&noteoid=189943&type=highlights"; //软件更新检查

        public const string programDataFolderName = "FastFoto";  // programdata folder name

        /// <summary>
        /// 2147483648 is 2 × 1024 × 1024 × 1024 bytes. It is declared as long because it exceeds
        /// int.MaxValue (2147483647) by one.
        /// </summary>
        public const long minFreeDriveSpaceRequired = 2147483648; // 2 GB; minimum free space required to safely save photos

        public const int minimumYearComboboxYears = 1900;         // minimum year for the Year ComboBox in the Rename window

        public const int windowsMaxFileLengthLimit = 260;         // Windows' maximum file name length

        /// <summary>
        /// Capping the scan folder at 130 characters leaves 260 - 130 = 130 characters for whatever
        /// is appended below it before the Windows limit is reached.
        /// </summary>
        public const int folderToScanMaxLength = 130;             // define max length of Folder To Scan path (windows max file length - max some folder name)
    }

    /// <summary>
    /// Each constant is the storage key for one setting. The string value, not the field name, is
    /// what identifies the setting, so changing a string means values saved under the old string
    /// are no longer found.
    /// </summary>
    public class ConfigKey
    {
        public const string pathToSavePhoto = "path_to_save_photo";
        public const string appVersion = "app_version";
        public const string language = "language";
        public const string isAutoEnchance = "auto_enchance";
        public const string shouldRestoreFadedColor = "should_restore_faded_color";
        public const string shouldRemoveRedEyes = "should_remove_red_eyes";

        public const string shouldScanInHighResolution = "should_scan_high_resolution";
        public const string shouldScanPhotoBack = "should_scan_photo_back";
        public const string shouldReduceWhiteStreaks = "should_reduce_white_streaks";
        public const string mustCheckFirmwareVersion = "must_check_firmware_version";

        public const string shouldApplyEnchancementsToOriginal = "apply_enchancements_to_original";
        public const string blankPageRemovalSensitivity = "blank_page_removal_sensitivity";
        public const string currentPhotoViewer = "current_photo_viewer";

        public const string isPolaroidPhoto = "is_polaroid_photo";
        
        public const string isPanoramaPhoto = "is_panorama_photo";
        
        public const string isUnevennessCorrection = "is_UnevennessCorrection";

        public const string fileType = "file_type";


        public const string twainID = "twain_id";
        public const string ipAddress = "ipaddress";
        public const string shouldSavePhotosToApplePhotos = "should_save_photos_to_apple_photos";
        public const string macOsVersion = "mac_os_version";
        public const string wasNotificationReinstallShown = "was_notification_reinstall_shown";
        public const string shouldShowViewNameFile = "should_show_view_name_file";

        public const string photoPrefixName = "photo_prefix_name";
        public const string photoPrefixSubject = "photo_prefix_subject";
        public const string photoPrefixCustomSubjects = "photo_prefix_custom_subjects";

        public const string photoPrefixYear = "photo_prefix_year";
        public const string photoPrefixCustomYears = "photo_prefix_custom_years";
        public const string photoPrefixMonth = "photo_prefix_month";

        public const string savedFilePrefixNames = "saved_file_prefix_names";

        public const string dateTag = "date_tag";

        public const string shouldCreateCustomSubfolder = "should_create_custom_subfolder";

        public const string isConfigurationCompleted = "is_configuration_completed";

        public const string bindedPushButtonProgram = "binded_push_button_program";

        public const string installationTime = "installation_time";

        public const string socketPort = "socket_port";

        public const string scannedPhotosCount = "scanned_photos_count";

        /// <summary>
        /// The field name and its key string use different word order; lookups depend only on the
        /// string.
        /// </summary>
        public const string timeStartScanning = "start_scanning_time";

        public const string isDropboxConfigured = "is_dropbox_configured";
        public const string shouldDropboxSynchronizeOriginal = "should_dropbox_synchronize_original";
        public const string shouldDropboxSynchronizeEnchancement = "should_dropbox_synchronize_enchancement";
        public const string shouldDropboxSynchronizeBacksides = "should_dropbox_synchronize_backsides";
        public const string shouldImportAutomaticallyDropbox = "should_import_automatically_dropbox";

        public const string isGoogleDriveConfigured = "is_google_drive_configured";
        public const string shouldGoogleDriveSynchronizeOriginal = "should_google_drive_synchronize_original";
        public const string shouldGoogleDriveSynchronizeEnchancement = "should_google_drive_synchronize_enchancement";
        public const string shouldGoogleDriveSynchronizeBacksides = "should_google_drive_synchronize_backsides";
        public const string shouldImportAutomaticallyGoogleDrive = "should_import_automatically_google_drive";

        /// <summary>
        /// The access token is stored with a refresh token and an expiry time, so an expired access
        /// token can be detected from the stored time.
        /// </summary>
        public const string googleDriveAccessToken = "google_drive_access_token";
        public const string googleDriveRefreshToken = "google_drive_refresh_token";
        public const string timeGoogleDriveAccessTokenExpires = "time_google_drive_access_token_expires";
        public const string googleDriveFastFotoFolderId = "google_drive_fast_foto_folder_id";

        /// <summary>
        /// Facebook has an access token and an expiry key but no refresh-token key, unlike Google
        /// Drive above.
        /// </summary>
        public const string facebookAccessToken = "facebook_access_token";
        public const string timeFacebookAccessTokenExpires = "time_facebook_access_token_expires";
    }
}
