/// <summary>
/// String identifiers for views, grouped into regions for scanning, setup, install, Dropbox, Google
/// Drive, Facebook and date tags. The class sits in the global namespace, so callers reach it
/// without a using directive. The cloud service sync done view lives in the Dropbox region, but its
/// value names cloud services in general. Callers receive these values through the constants, so
/// renaming a constant is local, while changing its value changes the identifier everywhere it is
/// used.
/// </summary>
public static class UiViewName {
    public const string viewScanNameFile = "scan_name_file";

    public const string viewScanProgress = "scan_progress";

    public const string viewScanRepeat = "scan_repeat";

    public const string viewEnhancementProgress = "enhancement_progress";


    #region setup

    public const string viewSetupDetectScanner = "detect_scanner";

    public const string viewSetupFolderChoice = "folder_choice";

    public const string viewSetupEnhancementSettings = "setup_enhancement_settings";

    public const string viewSetupCongratulations = "congratulations";

    #endregion


    #region install

    public const string viewInstallLanguageChoice = "language_choice";

    public const string viewInstallProgress = "install_progress";

    #endregion


    #region dropbox

    public const string viewDropboxCantDetect = "dropbox_cant_detect";

    public const string viewDropboxCopyFoto = "dropbox_copy_foto";

    public const string viewDropboxWhatFotoCopy = "dropbox_what_foto_copy";

    public const string viewDropboxIsSetup = "dropbox_is_setup";

    public const string viewCloudServiceSyncDone = "cloud_service_sync_done";

    #endregion


    #region google drive

    public const string viewGoogleDriveUploadPhotos = "google_drive_upload_photos";

    public const string viewGoogleDriveWhatPhotoCopy = "google_drive_what_photo_copy";

    public const string viewGoogleDriveIsSetup = "google_drive_is_setup";

    #endregion


    #region facebook

    public const string viewFacebookShare = "facebook_share";

    public const string viewFacebookProgress = "facebook_progress";

    public const string viewFacebookDone = "facebook_done";

    #endregion


    #region date tag

    public const string viewAddDateTag = "add_date_tag";

    #endregion
}
