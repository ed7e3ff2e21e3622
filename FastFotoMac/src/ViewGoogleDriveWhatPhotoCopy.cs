/*
 * Loads the saved Drive upload choices into a pair of mode buttons and three version checkboxes,
 * writes each change straight back to Config, and keeps OK and the version controls in step with
 * the chosen mode. Control always flows through SaveChangesToConfig, which stores all four flags
 * and then calls UpdateButtonsState, so enabling and hiding follow the last save. OnShow reads the
 * view's Window, so it needs the view to be inside a window already, as ShowView arranges by
 * adding it first. Close then goes either to the setup-finished view or hides the window,
 * depending on the flag taken from OnShow's first parameter.
 */
using Foundation;
using System;
using AppKit;
using FastFotoCore;
using Config = FastFotoCore.Config;
using Localization = FastFotoCore.Localization;
using Ui = FastFotoCore.Ui;

namespace FastFotoMac
{
    /// <summary>
    /// View for choosing automatic or manual Drive upload and which versions (enhanced, original,
    /// backsides) to send; the choices are saved to Config as they change.
    /// </summary>
    [Register("ViewGoogleDriveWhatPhotoCopy")]
    public class ViewGoogleDriveWhatPhotoCopy : NSView
    {
        /// <summary>
        /// When true, OK moves on to the setup-finished view instead of closing the window.
        /// </summary>
        private bool _isConfigurator = false;

        public ViewGoogleDriveWhatPhotoCopy(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewGoogleDriveWhatPhotoCopy(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        /// <summary>
        /// Titles and labels are set once here, when the nib loads; only the window title is
        /// refreshed on each show.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            WantsLayer = true;
            Layer.BackgroundColor = NSColor.White.CGColor;

            SetupLocalization();
        }

        public void OnShow(params Object[] parameters)
        {
            UpdateLocalization();

            // The boxes start from the saved choices.
            bool hasEnchancement = Config.ConfigManager.hasEnchancement;
            // Without enhancement the box is disabled and the next line forces it Off even if
            // Config said true. The save below then writes false back to Config.
            checkBoxEnchanced.Enabled = hasEnchancement;
            checkBoxEnchanced.State = hasEnchancement && Config.ConfigManager.shouldGoogleDriveSynchronizeEnchancement ? NSCellStateValue.On : NSCellStateValue.Off;

            // The original box is locked when enhancement exists and is also applied to the
            // original. It is always checked when there is no enhancement.
            checkBoxOriginal.Enabled = !hasEnchancement || !Config.ConfigManager.shouldApplyEnchancementsToOriginal;
            // When there is no enhancement, the forced On state is what SaveChangesToConfig
            // stores, so the saved original flag becomes true even if it was false.
            checkBoxOriginal.State = !hasEnchancement || Config.ConfigManager.shouldGoogleDriveSynchronizeOriginal ? NSCellStateValue.On : NSCellStateValue.Off;

            // The backsides box is usable only while back scanning is on, but it still shows the
            // saved choice, and that choice is saved back unchanged.
            checkBoxBacksides.Enabled = Config.ConfigManager.shouldScanPhotoBack;
            checkBoxBacksides.State = Config.ConfigManager.shouldGoogleDriveSynchronizeBacksides ? NSCellStateValue.On : NSCellStateValue.Off;

            // Only automaticUploadButton's state reaches Config; selectPhotosButton mirrors its
            // opposite and is never read when saving.
            selectPhotosButton.State = Config.ConfigManager.shouldImportAutomaticallyGoogleDrive ? NSCellStateValue.Off : NSCellStateValue.On;
            automaticUploadButton.State = Config.ConfigManager.shouldImportAutomaticallyGoogleDrive ? NSCellStateValue.On : NSCellStateValue.Off;

            // UpdateButtonsState overwrites this during the save below, showing the label again if
            // OK ends up disabled.
            labelChooseAnything.Hidden = true;

            // Writes these states to Config right away, so Config matches what the dialog shows.
            SaveChangesToConfig();

            // parameters[0] must be a bool. An empty array throws here, after Config has already
            // been saved.
            _isConfigurator = (bool)parameters[0];

            // Set on every show; it only matters once UpdateButtonsState reveals the label.
            labelChooseAnything.TextColor = NSColor.Red;
        }

        /// <summary>
        /// Automatic and manual act as a pair of radio buttons; each click clears the other one.
        /// </summary>
        [Export("OnClickAutomaticallyUploadButton:")]
        void OnClickAutomaticallyUploadButton(Foundation.NSObject sender)
        {
            selectPhotosButton.State = NSCellStateValue.Off;

            // Saving right after the state change is what shows or hides the version boxes,
            // through UpdateButtonsState.
            SaveChangesToConfig();
        }

        [Export("onClickSelectPhotosButton:")]
        void onClickSelectPhotosButton(Foundation.NSObject sender)
        {
            automaticUploadButton.State = NSCellStateValue.Off;

            SaveChangesToConfig();
        }

        [Export("OnClickOk:")]
        void OnClickOk(Foundation.NSObject sender)
        {
            Close();
        }

        [Export("OnClickCheckbox:")]
        void OnClickCheckbox(Foundation.NSObject sender)
        {
            SaveChangesToConfig();
        }

        private void Close()
        {
            // Holds the value from the most recent OnShow.
            if (_isConfigurator)
            {
                Ui.UiManager.instance.ShowView("google_drive_is_setup", "window_google_drive");
            }
            else
            {
                Ui.UiManager.instance.HideWindow("window_google_drive");
            }
        }

        /// <summary>
        /// All four flags are written each time, not only the one that changed, so hidden or
        /// disabled boxes still store their current state.
        /// </summary>
        void SaveChangesToConfig()
        {
            Config.ConfigManager.shouldGoogleDriveSynchronizeEnchancement = checkBoxEnchanced.State == NSCellStateValue.On ? true : false;
            Config.ConfigManager.shouldGoogleDriveSynchronizeOriginal = checkBoxOriginal.State == NSCellStateValue.On ? true : false;
            Config.ConfigManager.shouldGoogleDriveSynchronizeBacksides = checkBoxBacksides.State == NSCellStateValue.On ? true : false;
            Config.ConfigManager.shouldImportAutomaticallyGoogleDrive = automaticUploadButton.State == NSCellStateValue.On ? true : false;

            // Must follow the writes above, because UpdateButtonsState reads the version flags
            // back from Config rather than from the boxes.
            UpdateButtonsState();
        }

        /// <summary>
        /// For example, automatic on with all three versions unchecked gives false, so OK is
        /// disabled and the warning label shown; manual mode gives true whatever the boxes hold.
        /// </summary>
        private void UpdateButtonsState()
        {
            // OK is allowed in manual mode, or in automatic mode when at least one version is
            // checked. The checked versions are read from Config, not from the boxes.
            bool isOkButtonEnabled = automaticUploadButton.State == NSCellStateValue.Off || Config.ConfigManager.shouldGoogleDriveSynchronizeOriginal || Config.ConfigManager.shouldGoogleDriveSynchronizeEnchancement || Config.ConfigManager.shouldGoogleDriveSynchronizeBacksides;
            buttonOk.Enabled = isOkButtonEnabled;
            labelChooseAnything.Hidden = isOkButtonEnabled;
            // The version checkboxes and their description apply only in automatic mode, so they
            // are hidden in manual mode.
            checkBoxOriginal.Hidden = automaticUploadButton.State == NSCellStateValue.Off;
            checkBoxBacksides.Hidden = automaticUploadButton.State == NSCellStateValue.Off;
            checkBoxEnchanced.Hidden = automaticUploadButton.State == NSCellStateValue.Off;
            labelCloudServiceUploadingDescription.Hidden = automaticUploadButton.State == NSCellStateValue.Off;
            choosePhotoHorizonalLine.Hidden = automaticUploadButton.State == NSCellStateValue.Off;
        }

        private void SetupLocalization()
        {
            labelWeeSee.StringValue = Localization.StringExtentions.ToLocalize("label_wee_see_apply_drive");
            checkBoxEnchanced.Title = Localization.StringExtentions.ToLocalize("enchanced_photo");
            checkBoxOriginal.Title = Localization.StringExtentions.ToLocalize("original_photo");
            checkBoxBacksides.Title = Localization.StringExtentions.ToLocalize("backsides");
            
            labelCloudServiceUploadingDescription.StringValue = Localization.StringExtentions.ToLocalize("uploading_description_google_drive");

            buttonOk.Title = Localization.StringExtentions.ToLocalize("button_ok");

            labelChooseAnything.StringValue = Localization.StringExtentions.ToLocalize("label_choose_anything_what_to_upload");
            automaticUploadButton.Title = Localization.StringExtentions.ToLocalize("automatically_import_photos");
            selectPhotosButton.Title = Localization.StringExtentions.ToLocalize("manually_select_photos_to_import");
        }

        /// <summary>
        /// Called from OnShow rather than AwakeFromNib because it needs the view's Window, which
        /// exists only once the view is placed in a window.
        /// </summary>
        private void UpdateLocalization()
        {
            Window.Title = Localization.StringExtentions.ToLocalize("label_what_foto_title_drive");
        }

        [Outlet]
        AppKit.NSButton automaticUploadButton { get; set; }

        [Outlet]
        AppKit.NSButton buttonOk { get; set; }

        [Outlet]
        AppKit.NSButton checkBoxBacksides { get; set; }

        [Outlet]
        AppKit.NSButton checkBoxEnchanced { get; set; }

        [Outlet]
        AppKit.NSButton checkBoxOriginal { get; set; }

        [Outlet]
        AppKit.NSBox choosePhotoHorizonalLine { get; set; }

        [Outlet]
        AppKit.NSTextField labelChooseAnything { get; set; }

        [Outlet]
        AppKit.NSTextField labelCloudServiceUploadingDescription { get; set; }

        [Outlet]
        AppKit.NSTextField labelWeeSee { get; set; }

        [Outlet]
        AppKit.NSButton selectPhotosButton { get; set; }

        /// <summary>
        /// Each outlet is disposed and set to null; the null checks mean outlets that are already
        /// gone are skipped, so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (automaticUploadButton != null)
            {
                automaticUploadButton.Dispose();
                automaticUploadButton = null;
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

            if (labelWeeSee != null)
            {
                labelWeeSee.Dispose();
                labelWeeSee = null;
            }

            if (selectPhotosButton != null)
            {
                selectPhotosButton.Dispose();
                selectPhotosButton = null;
            }

            if (choosePhotoHorizonalLine != null)
            {
                choosePhotoHorizonalLine.Dispose();
                choosePhotoHorizonalLine = null;
            }
        }
    }
}
