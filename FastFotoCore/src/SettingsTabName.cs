/*
 * String identifiers for the five settings tabs, such as organization, enhancements and scan
 * settings.
 */
namespace FastFotoCore {
    public static class SettingsTabName {
        public const string organization = "organization",
                            enhancements = "enhancements",
                            scanSettings = "scan_settings",
                            importAndUpload = "import_and_upload",
                            scanApp = "scan_app";
    }
}
