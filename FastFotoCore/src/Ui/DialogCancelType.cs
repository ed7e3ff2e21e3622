/*
 * Kinds of cancel or confirmation dialogs, covering scanning, enhancement, settings, setup,
 * editing, deletion and cloud uploads.
 */
namespace FastFotoCore.Ui {
    public enum DialogCancelType {
        CancelScanning,
        CancelEnhancement,
        CancelSettingsChanges,
        CancelSetup,
        CancelCrop,
        CancelDeletePhoto,
        PhotosIsNotSetup,
        CancelEditPhoto,
        CancelUploadDropbox,
        CancelUploadGoogleDrive
    }
}
