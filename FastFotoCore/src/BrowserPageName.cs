/// <summary>
/// String identifiers for the Google and Facebook browser pages, in the global namespace.
/// </summary>
public static class BrowserPageName {
    public const string googleLogin = "google_login";

    public const string googleDrivePermissions = "google_drive_permissions";

    public const string facebookLogin = "facebook_login";
}
