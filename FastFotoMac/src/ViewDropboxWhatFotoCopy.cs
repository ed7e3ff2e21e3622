/*
 * Dialog view where the user chooses automatic or manual Dropbox import and, for automatic import,
 * which kinds of photo to upload. OnShow seeds two mutually exclusive import buttons and three
 * checkboxes from ConfigManager, writes those states straight back, and records whether it runs in
 * the setup flow. Every click then calls SaveChangesToConfig, which updates the config and,
 * through UpdateButtonsState, the OK button, the warning label and the visibility of the upload
 * options. OK either finishes setup by showing "dropbox_is_setup" or simply hides the Dropbox
 * window.
 */
using System;
using Foundation;
using AppKit;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore.Ui;

namespace FastFotoMac
{
    [Register("ViewDropboxWhatFotoCopy")]
    public class ViewDropboxWhatFotoCopy : NSView
    {
        /// <summary>
        /// True when OnShow's first parameter was true. In that case, Close marks Dropbox as
        /// configured and shows the "dropbox_is_setup" view instead of hiding the window.
        /// </summary>
        private bool _isConfigurator;

        public ViewDropboxWhatFotoCopy(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewDropboxWhatFotoCopy(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
            // empty
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            WantsLayer = true;
            Layer.BackgroundColor = NSColor.White.CGColor;
            SetupLocalization();
        }

        public void OnShow(params object[] parameters)
        {
            UpdateLocalization();
            // Marks both localized labels for layout, then sizes the view to their two heights
            // plus the constant 347, keeping the width. For example, heights of 34 and 51 give
            // 432.
            label_wee_see.NeedsLayout = true;
            labelCloudServiceUploadingDescription.NeedsLayout = true;
            nfloat height = label_wee_see.Frame.Size.Height + labelCloudServiceUploadingDescription.Frame.Size.Height + 347;
            SetFrameSize(new CoreGraphics.CGSize(Frame.Size.Width, height));
            // The boxes start from the saved choices. Enhanced is checked only when enhancements
            // exist, and Original is always checked when they do not; it stays usable unless
            // enhancements are also applied to the original.
            bool hasEnhancements = ConfigManager.hasEnchancement;
            checkBoxEnchanced.Enabled = hasEnhancements;
            checkBoxEnchanced.State = hasEnhancements && ConfigManager.shouldDropboxSynchronizeEnchancement ? NSCellStateValue.On : NSCellStateValue.Off;
            // Example: with enhancements and shouldApplyEnchancementsToOriginal both set, Original
            // is disabled but shows its saved state. Without enhancements, Enhanced is off and
            // disabled, while Original is on and enabled.
            checkBoxOriginal.Enabled = !hasEnhancements || !ConfigManager.shouldApplyEnchancementsToOriginal;
            checkBoxOriginal.State = !hasEnhancements || ConfigManager.shouldDropboxSynchronizeOriginal ? NSCellStateValue.On : NSCellStateValue.Off;
            // Backsides can be toggled only when backs are scanned, but its checked state comes
            // from its own saved setting either way.
            checkBoxBacksides.Enabled = ConfigManager.shouldScanPhotoBack;
            checkBoxBacksides.State = ConfigManager.shouldDropboxSynchronizeBacksides ? NSCellStateValue.On : NSCellStateValue.Off;
            labelChooseAnything.Hidden = true;
            labelChooseAnything.TextColor = NSColor.Red;
            // Both import buttons are set from one setting as opposites, so exactly one of them
            // starts on.
            selectPhotosButton.State = ConfigManager.shouldImportAutomaticallyDropbox ? NSCellStateValue.Off : NSCellStateValue.On;
            automaticImportButton.State = ConfigManager.shouldImportAutomaticallyDropbox ? NSCellStateValue.On : NSCellStateValue.Off;

            // Writes these states back to the config at once, so the config matches what the
            // view shows.
            SaveChangesToConfig();

            // parameters[0] must be present and be a bool, or this line throws after the config
            // has already been written.
            _isConfigurator = (bool)parameters[0];
        }

        [Action("OnClickOk:")]
        private void OnClickOk(NSObject sender)
        {
            Close();
        }

        [Action("OnClickAutomaticImportButton:")]
        private void OnClickAutomaticImportButton(NSObject sender)
        {
            // The clicked button's own state is left as AppKit set it; only the other button is
            // cleared, so at most one mode is on.
            selectPhotosButton.State = NSCellStateValue.Off;
            // The import mode is saved to the config at once, as a checkbox click is.
            SaveChangesToConfig();
        }

        [Action("OnClickSelectPhotosButton:")]
        private void OnClickSelectPhotosButton(NSObject sender)
        {
            // Mirrors OnClickAutomaticImportButton: clearing the automatic button switches the
            // config to manual import and, via UpdateButtonsState, hides the upload options.
            automaticImportButton.State = NSCellStateValue.Off;
            SaveChangesToConfig();
        }

        [Action("OnClickCheckbox:")]
        private void OnClickCheckbox(NSObject sender)
        {
            SaveChangesToConfig();
        }

        private void Close()
        {
            if (_isConfigurator)
            {
                ConfigManager.isDropboxConfigured = true;
                UiManager.instance.ShowView("dropbox_is_setup", "window_dropbox");
            }
            else
            {
                UiManager.instance.HideWindow("window_dropbox");
            }
        }

        /// <summary>
        /// Each saved value comes straight from a control's state, disabled controls included, so a
        /// disabled box that is checked still saves as true. This must run before
        /// UpdateButtonsState, which reads the three sync values back from ConfigManager, not from
        /// the checkboxes.
        /// </summary>
        private void SaveChangesToConfig()
        {
            ConfigManager.shouldDropboxSynchronizeEnchancement = checkBoxEnchanced.State == NSCellStateValue.On;
            ConfigManager.shouldDropboxSynchronizeOriginal = checkBoxOriginal.State == NSCellStateValue.On;
            ConfigManager.shouldDropboxSynchronizeBacksides = checkBoxBacksides.State == NSCellStateValue.On;
            ConfigManager.shouldImportAutomaticallyDropbox = automaticImportButton.State == NSCellStateValue.On;
            UpdateButtonsState();
        }

        private void UpdateButtonsState()
        {
            // OK is allowed in manual mode, or in automatic mode when at least one kind of photo
            // will be uploaded. For example, automatic import with all three boxes off disables OK
            // and shows the red warning; switching to manual enables OK and hides the warning.
            bool enabled = automaticImportButton.State == NSCellStateValue.Off ||
                ConfigManager.shouldDropboxSynchronizeOriginal || ConfigManager.shouldDropboxSynchronizeEnchancement ||
                ConfigManager.shouldDropboxSynchronizeBacksides;
            buttonOk.Enabled = enabled;
            labelChooseAnything.Hidden = enabled;
            // Upload choices matter only for automatic import, so the three boxes, their
            // description and dropboxDescLine are hidden while automatic import is off.
            checkBoxOriginal.Hidden = automaticImportButton.State == NSCellStateValue.Off;
            checkBoxBacksides.Hidden = automaticImportButton.State == NSCellStateValue.Off;
            checkBoxEnchanced.Hidden = automaticImportButton.State == NSCellStateValue.Off;
            labelCloudServiceUploadingDescription.Hidden = automaticImportButton.State == NSCellStateValue.Off;
            dropboxDescLine.Hidden = automaticImportButton.State == NSCellStateValue.Off;

        }

        private void SetupLocalization()
        {
            // Runs once when the nib loads; the label heights measured in OnShow depend on this
            // text.
            label_wee_see.StringValue = "label_wee_see_apply".ToLocalize();
            checkBoxEnchanced.Title = "enchanced_photo".ToLocalize();
            checkBoxOriginal.Title = "original_photo".ToLocalize();
            checkBoxBacksides.Title = "backsides".ToLocalize();
            labelCloudServiceUploadingDescription.StringValue = "uploading_description_dropbox".ToLocalize();
            buttonOk.Title = "button_ok".ToLocalize();
            labelChooseAnything.StringValue = "label_choose_anything_what_to_upload".ToLocalize();
            automaticImportButton.Title = "automatically_import_photos".ToLocalize();
            selectPhotosButton.Title = "manually_select_photos_to_import".ToLocalize();
        }

        private void UpdateLocalization()
        {
            // Set on each show, because Window exists only once the view has been placed in the
            // window.
            Window.Title = "label_what_foto_tile".ToLocalize();
        }

        [Outlet]
        private NSButton automaticImportButton { get; set; }

        [Outlet]
        private NSButton buttonOk { get; set; }

        [Outlet]
        private NSButton checkBoxBacksides { get; set; }

        [Outlet]
        private NSButton checkBoxEnchanced { get; set; }

        [Outlet]
        private NSButton checkBoxOriginal { get; set; }

        [Outlet]
        private NSBox dropboxDescLine { get; set; }

        [Outlet]
        private NSTextField label_wee_see { get; set; }

        [Outlet]
        private NSTextField labelChooseAnything { get; set; }

        [Outlet]
        private NSTextField labelCloudServiceUploadingDescription { get; set; }

        [Outlet]
        private NSButton selectPhotosButton { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (automaticImportButton != null)
            {
                automaticImportButton.Dispose();
                automaticImportButton = null;
            }
            if (buttonOk != null)
            {
                buttonOk.Dispose();
                buttonOk = null;
            }
            if (checkBoxBacksides != null)
            {
                checkBoxBacksides.Dispose();
                checkBoxBacksides = null;
            }
            if (checkBoxEnchanced != null)
            {
                checkBoxEnchanced.Dispose();
                checkBoxEnchanced = null;
            }
            if (checkBoxOriginal != null)
            {
                checkBoxOriginal.Dispose();
                checkBoxOriginal = null;
            }
            if (label_wee_see != null)
            {
                label_wee_see.Dispose();
                label_wee_see = null;
            }
            if (labelChooseAnything != null)
            {
                labelChooseAnything.Dispose();
                labelChooseAnything = null;
            }
            if (labelCloudServiceUploadingDescription != null)
            {
                labelCloudServiceUploadingDescription.Dispose();
                labelCloudServiceUploadingDescription = null;
            }
            if (selectPhotosButton != null)
            {
                selectPhotosButton.Dispose();
                selectPhotosButton = null;
            }
            if (dropboxDescLine != null)
            {
                dropboxDescLine.Dispose();
                dropboxDescLine = null;
            }
        }
    }
}
