/// <summary>
/// String identifiers for the application's windows, declared together in one const statement. The
/// cancel and disable cloud service windows each have a second identifier with an RTL suffix beside
/// the plain one. Like UiViewName, the class sits in the global namespace and needs no using
/// directive. Changing a value changes the identifier for every use of that constant.
/// </summary>
public static class UiWindowName {
    public const string windowMain = "window_main",
                        windowSetup = "window_setup",
                        windowScan = "window_scan",
                        windowSettings = "window_settings",
                        windowTrayMenu = "window_tray_menu",
                        windowCancel = "window_cancel",
                        windowCancelRTL = "window_cancel_rtl",
                        windowError = "window_error",
                        windowInstallerMain = "window_installer_main",
                        windowInstallerEula = "window_installer_eula",
                        windowDropbox = "window_dropbox",
                        windowFacebookShare = "window_facebook_share",
                        windowGoogleDrive = "window_google_drive",
                        windowBrowser = "window_browser",
                        windowEnchancementProgress = "window_enchancement_progress_main_window",
                        windowScanAndMore = "window_scan_and_more",
                        windowDisableCloudService = "window_disable_cloud_service",
                        windowDisableCloudServiceRTL = "window_disable_cloud_service_rtl",
                        windowDownloadSoftwareUpdater = "window_download_software_updater",
                        windowDownloadFirmwareUpdater = "window_download_firmware_updater",
                        windowAddDateTag = "window_add_date_tag";
}
