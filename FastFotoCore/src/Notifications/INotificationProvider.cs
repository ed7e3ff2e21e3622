/*
 * Notifications the core can raise: a titled message, photo counts copied to the cloud folders,
 * and a roller prompt.
 */
namespace FastFotoCore.Notifications {
    public interface INotificationProvider {
        void ShowNotification           ( string title, string message );
        
        void ShowNotificationDropbox    ( int copiedPhotosCount, string pathDropboxFolder );

        void ShowNotificationGoogleDrive    ( int copiedPhotosCount, string urlFastFotoFolder );

        void ShowNotificationCleanRollers ( );
    }
}
