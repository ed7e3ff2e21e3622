using Foundation;

namespace FastFotoMac
{
    [Register ("ViewSetupEnhancementSettings")]
    partial class ViewSetupEnhancementSettings
    {
        [Outlet]
        AppKit.NSButton buttonCancel { get; set; }

        [Outlet]
        AppKit.NSButton buttonOk { get; set; }

        [Outlet]
        AppKit.NSButton buttonSettings { get; set; }

        [Outlet]
        AppKit.NSButton checkBoxAutoEnhance { get; set; }

        [Outlet]
        AppKit.NSButton checkBoxRedEyes { get; set; }

        [Outlet]
        AppKit.NSButton checkBoxRestoreColors { get; set; }

        [Outlet]
        AppKit.NSImageView imagePhotoEnhanced { get; set; }

        [Outlet]
        AppKit.NSImageView imagePhotoOriginal { get; set; }

        [Outlet]
        AppKit.NSTextField labelAdvancedUser { get; set; }

        [Outlet]
        AppKit.NSTextField labelApplyEnhancements { get; set; }

        [Outlet]
        AppKit.NSTextField labelApplyToCopyHint { get; set; }

        [Outlet]
        AppKit.NSTextField labelAutoEnhancePhotos { get; set; }

        [Outlet]
        AppKit.NSTextField labelAutoEnhancePhotosNote { get; set; }

        [Outlet]
        AppKit.NSTextField labelEnhanced { get; set; }

        [Outlet]
        AppKit.NSTextField labelImagesSimulated { get; set; }

        [Outlet]
        AppKit.NSTextField labelOriginal { get; set; }

        [Outlet]
        AppKit.NSButton radioButtonToCopy { get; set; }

        [Outlet]
        AppKit.NSButton radioButtonToOriginal { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (buttonCancel != null) {
                buttonCancel.Dispose ();
                buttonCancel = null;
            }

            if (buttonOk != null) {
                buttonOk.Dispose ();
                buttonOk = null;
            }

            if (buttonSettings != null) {
                buttonSettings.Dispose ();
                buttonSettings = null;
            }

            if (checkBoxAutoEnhance != null) {
                checkBoxAutoEnhance.Dispose ();
                checkBoxAutoEnhance = null;
            }

            if (checkBoxRedEyes != null) {
                checkBoxRedEyes.Dispose ();
                checkBoxRedEyes = null;
            }

            if (checkBoxRestoreColors != null) {
                checkBoxRestoreColors.Dispose ();
                checkBoxRestoreColors = null;
            }

            if (imagePhotoEnhanced != null) {
                imagePhotoEnhanced.Dispose ();
                imagePhotoEnhanced = null;
            }

            if (imagePhotoOriginal != null) {
                imagePhotoOriginal.Dispose ();
                imagePhotoOriginal = null;
            }

            if (labelAdvancedUser != null) {
                labelAdvancedUser.Dispose ();
                labelAdvancedUser = null;
            }

            if (labelApplyEnhancements != null) {
                labelApplyEnhancements.Dispose ();
                labelApplyEnhancements = null;
            }

            if (labelApplyToCopyHint != null) {
                labelApplyToCopyHint.Dispose ();
                labelApplyToCopyHint = null;
            }

            if (labelAutoEnhancePhotos != null) {
                labelAutoEnhancePhotos.Dispose ();
                labelAutoEnhancePhotos = null;
            }

            if (labelEnhanced != null) {
                labelEnhanced.Dispose ();
                labelEnhanced = null;
            }

            if (labelImagesSimulated != null) {
                labelImagesSimulated.Dispose ();
                labelImagesSimulated = null;
            }

            if (labelOriginal != null) {
                labelOriginal.Dispose ();
                labelOriginal = null;
            }

            if (labelAutoEnhancePhotosNote != null) {
                labelAutoEnhancePhotosNote.Dispose ();
                labelAutoEnhancePhotosNote = null;
            }

            if (radioButtonToCopy != null) {
                radioButtonToCopy.Dispose ();
                radioButtonToCopy = null;
            }

            if (radioButtonToOriginal != null) {
                radioButtonToOriginal.Dispose ();
                radioButtonToOriginal = null;
            }
        }
    }
}
