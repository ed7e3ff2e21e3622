/// <summary>
/// String identifiers for the two cloud services, in the global namespace.
/// </summary>
public static class CloudServiceName {
    public const string dropbox = "dropbox",
                        googleDrive = "google_drive";
}
