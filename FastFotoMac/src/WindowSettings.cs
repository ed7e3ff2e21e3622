/*
 * Keeps a settings window in step with the shared ConfigManager state: control handlers write each
 * change straight into ConfigManager, and UpdateOutlet copies it back into the controls.
 * AwakeFromNib wires events and the tab tables once. OnShow refreshes controls and texts, takes
 * the restore point that Cancel returns to, and records two baseline values for the not-applied
 * warning. OnClickTab and SwitchView keep one of five panels visible. On the upload tab a
 * per-service panel, held in currentSettingsBackupCloudService, replaces the common view. Config
 * events raised on other threads are re-dispatched to the main thread.
 */
using System;
using System.IO;
using System.Diagnostics;
using AppKit;
using FastFotoCore;
using Foundation;
using FastFotoCore.Localization;
using System.Collections.Generic;
using FastFotoCore.ModelInfo;
using FastFotoCore.Config;
using System.Threading.Tasks;
using System.Timers;
using FastFotoCore.Ui;
using FastFotoCore.Dropbox;
using FastFotoMac.PushButton;
using FastFotoCore.PushButtonCore;
using FastFotoMac;
using FastFotoMac.View;

namespace FastFotoMac
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so a nib whose window
    /// names this custom class is created as this type.
    /// </summary>
    [Register("WindowSettings")]
    public class WindowSettings : NSWindow
    {
        #region Constructors

        /// <summary>
        /// Used by the runtime when it wraps an existing native window object; no setup happens
        /// here, all of it waits for AwakeFromNib.
        /// </summary>
        public WindowSettings (IntPtr handle) : base (handle)
		{
        
        }

        /// <summary>
        /// Called when the window is unarchived from a nib; outlets are not connected yet, so
        /// controls must not be touched here.
        /// </summary>
        [Export ("initWithCoder:")] public WindowSettings (NSCoder coder) : base (coder)
        {
            
        }

        public override void AwakeFromNib()
        {
            // Runs after the nib's outlets are connected, so every control used below already
            // exists.
            base.AwakeFromNib();
            // _currentView must be set before any SwitchView call, because SwitchView hides
            // whatever it points at.
            _currentView = view_organizer;

            // Chained assignment: the three other panels are hidden so only the organizer shows
            // until a tab is chosen.
            this.view_enchancment.Hidden = this.viewUpload.Hidden = this.view_Settings.Hidden = true;
            view_organizer.Hidden = false;
            // Changed fires on each keystroke, so the prefix is stored and the filename preview
            // updated live; OnChangeFotoPrefix covers the end of editing.
            field_prefix.Changed += OnChangedTextFieldFilePrefix;

            // Subscribes to a static event that may be raised on a worker thread; OnConfigChanged
            // handles that by re-dispatching to the main thread.
            ConfigManager.eventOnConfigChanged += OnConfigChanged;
            // The slider's action writes the chosen sensitivity into ConfigManager and refreshes
            // the two sensitivity labels.
            this.sliderBacksidesSensitivity.Activated += (sender, e) => UpdateSensitivityValue();
           
            // setup view
            ContentView.WantsLayer = true;
            // WantsLayer is set first so the view is layer-backed; without it ContentView.Layer is
            // not there to color.
            ContentView.Layer.BackgroundColor = NSColor.White.CGColor;

            viewLeftsideTab.WantsLayer = true;
            // The left tab strip uses the same gray as unselected tab buttons, so the selected
            // button, painted white by OnClickTab, stands out from the strip.
            viewLeftsideTab.Layer.BackgroundColor = WindowSettings.grayButtonColor_;
            view_organizer.WantsLayer = true;
            view_organizer.Layer.BackgroundColor = NSColor.White.CGColor;
            view_enchancment.WantsLayer = true;
            view_enchancment.Layer.BackgroundColor = NSColor.White.CGColor;
            view_Settings.WantsLayer = true;
            view_Settings.Layer.BackgroundColor = NSColor.White.CGColor;
            viewUpload.WantsLayer = true;
            viewUpload.Layer.BackgroundColor = NSColor.White.CGColor;
            view_scanAppSettings.WantsLayer = true;
            view_scanAppSettings.Layer.BackgroundColor = NSColor.White.CGColor;
            // Tab buttons become layer-backed here so OnClickTab can paint their layer
            // backgrounds.
            buttonScanSetting.WantsLayer = true;
            buttonOrganization.WantsLayer = true;
            buttonSendUpload.WantsLayer = true;
            buttonEnhancement.WantsLayer = true;
            buttonScanSetting.WantsLayer = true;

            // An empty id differs from every tab id, so the first OnClickTab, even for the
            // organizer already shown, runs its highlight-and-switch branch.
            _currentViewId = "";
            // Maps the names callers pass to OnShow onto internal tab ids. The organization name
            // is the same on both sides; the other four are translated, e.g. "scan_settings"
            // becomes "scanSettings".
            _dictViewIds.Add(_oranizationIdentifer, _oranizationIdentifer);
            _dictViewIds.Add("enhancements", _enhancementIdentifer);
            _dictViewIds.Add("scan_settings", _scanSettingsIdentifier);
            _dictViewIds.Add("import_and_upload", _uploadIdentifier);
            _dictViewIds.Add("scan_app", _scansoftwareIdentifier);

            // Maps each internal tab id to its panel; OnClickTab looks a panel up here, so an id
            // missing from this table would throw KeyNotFoundException.
            _dictViews.Add(_oranizationIdentifer, view_organizer);
            _dictViews.Add(_enhancementIdentifer, view_enchancment);
            _dictViews.Add(_scanSettingsIdentifier, view_Settings);
            _dictViews.Add(_uploadIdentifier, viewUpload);
            _dictViews.Add(_scansoftwareIdentifier, view_scanAppSettings);

            // setup photo viewers dropdown
            foreach (NSMenuItem itMenuItem in this.menuPhotoViewers.ItemArray())
            {
                // Each handler captures its own menu item. Choosing any viewer other than Photos,
                // or Photos once it is set up, makes it the current viewer.
                itMenuItem.Activated += (sender, e) =>
                {
                    if (!itMenuItem.Title.Equals("Photos") || ApplePhotosUtility.GetIsPhotosSetup())
                    {
                        PhotoViewersConductor.SetCurrentViewer(itMenuItem.Title);
                    }
                    else
                    {
                        // Photos is not ready: the menu is moved back to the current viewer's item
                        // and the setup dialog opens, so the click does not change the viewer.
                        menuPhotoViewers.PerformActionForItem(menuPhotoViewers.IndexOf(PhotoViewersConductor.GetCurrentViewerName()));
                        ShowDialogSetupPhotos();
                    }
                };
            }

            // Kept for OnClickChooseAndDownload; the firmware-updater button builds its own
            // checker instead.
            _installationChecker = new InstallationCheckerMac();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Open per-service upload panel, or null while the common upload view shows. Assign
        /// through this property rather than the field: the setter refreshes the panel's labels and
        /// checkboxes for a non-null value and always updates OK and Cancel, while writing
        /// _currentSettingsBackupCloudService directly skips all three.
        /// </summary>
        private SettingsCloudService currentSettingsBackupCloudService
        {
            get
            {
                return _currentSettingsBackupCloudService;
            }
            set
            {
                _currentSettingsBackupCloudService = value;

                // With null there is no service name to build localization keys from, so the panel
                // texts are left as they are.
                if (value != null)
                {
                    UpdateViewCloudServiceLocalization();
                    UpdateCheckboxesCloudServiceSettings();
                }

                UpdateButtonsOkAndCancel();
            }
        }

        /// <summary>
        /// Service part of the localization keys built in UpdateViewCloudServiceLocalization:
        /// SettingsGoogleDrive gives "google_drive", any other non-null service gives "dropbox",
        /// and no open panel gives an empty string.
        /// </summary>
        private string openedCloudServiceName
        {
            get
            {
                string name = string.Empty;

                if (_currentSettingsBackupCloudService != null)
                {
                    name = _currentSettingsBackupCloudService is SettingsGoogleDrive ? "google_drive" : "dropbox";
                }

                return name;
            }
        }

        /// <summary>
        /// Called each time the window is shown. The controls are refreshed before the restore
        /// point is taken, and the two baseline values are read after it, so Cancel and the
        /// not-applied warning both measure against the state at opening.
        /// </summary>
        public void OnShow(string initialTabName)
        {
            // A panel left open when the window closed is settled by then, so it is dropped
            // without restoring its snapshot.
            currentSettingsBackupCloudService = null;
            // Unknown names are skipped rather than looked up, because the indexer would throw for
            // them; the tab shown last time then stays.
            if (_dictViewIds.ContainsKey(initialTabName))
            {
                string viewId = _dictViewIds[initialTabName];
                OnClickTab(viewId);
            }
            
            // The not-applied warning and the per-service panel start hidden on every show,
            // whatever state the window closed in.
            viewWarningChangeNotApplied.Hidden = true;
            viewUploadCommonSettings.Hidden = false;
            viewGoogleDriveSettings.Hidden = true;

            // This label is always red; UpdateButtonsOkAndCancel only toggles whether it shows.
            labelChooseAnyOption.TextColor = NSColor.Red;

            UpdateDropdownViewers();

            UpdateOutlet();
            UpdateLocalization();
            // Pairs with RestoreFromLastPoint in OnCancelButtonClick.
            ConfigManager.CreateRestorePoint();

            // Baseline read by OnScanBackFotoClick, OnApplyEnchanToClick and
            // UpdateApplyEnhancementRadioButton when deciding whether the not-applied warning
            // shows.
            _shouldScanPhotoBackInitialValue = ConfigManager.shouldScanPhotoBack;
            _shouldApplyEnchancementsToOriginalInitialValue = ConfigManager.shouldApplyEnchancementsToOriginal;

            // The firmware-updater row shows only for this one model id; every other model hides
            // both its label and button.
            if (ModelInfo.modelID == "12B")
            {
                this.labelFirmwareUpdaterDescription.Hidden = false;
                this.buttonFirmwareUpdater.Hidden = false;
            }
            else
            {
                this.labelFirmwareUpdaterDescription.Hidden = true;
                this.buttonFirmwareUpdater.Hidden = true;
            }
            
            UpdateButtonsSelectedProgramState();

            if (ModelInfo.documentCaptureSupported)
            {
                // The promo row for the document program hides once that program is installed.
                viewDocumentCapturePro.Hidden = InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixDocumentCapturePro);
            }
            
            if (ModelInfo.scanSmartSupported)
            {
                // When this model flag is set, this check overrides the visibility just set, and
                // the label text replaces the localized one UpdateLocalization wrote above.
                viewDocumentCapturePro.Hidden = InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixScanSmart);
                labelWithDocumentCapturePro.StringValue = "with Mivolix ScanSmart";
            }

            // The second promo row hides when its program is installed or the model does not
            // support it.
            viewAbbyyFineReader.Hidden = InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixAbbyy) || !ModelInfo.fineReaderSupported;
            // The bottom area hides only when both promo rows are hidden.
            viewTabScanBottom.Hidden = viewDocumentCapturePro.Hidden && viewAbbyyFineReader.Hidden;

            if(viewDocumentCapturePro.Hidden && !viewAbbyyFineReader.Hidden)
            {
                // With only the second promo visible it moves to the first row's origin, so no
                // empty slot is left where the first row was.
                viewAbbyyFineReader.SetFrameOrigin(new CoreGraphics.CGPoint(viewDocumentCapturePro.Frame.Left, viewDocumentCapturePro.Frame.Top));
            }

            // Runs last so the rows are stacked with the visibility just decided.
            RepositionTabScanElements();
        }

        /// <summary>
        /// Called when the window hides. An open per-service panel whose settings cannot be saved
        /// has its snapshot restored; one that can be saved keeps its edits.
        /// </summary>
        public void OnHide()
        {
            if (_currentSettingsBackupCloudService != null && !_currentSettingsBackupCloudService.canSaveSettings)
            {
                _currentSettingsBackupCloudService.RestoreSettings();
            }
        }

        /// <summary>
        /// Stacks the scan-tab rows from y = 0, placing each visible row at the running cursor and
        /// raising the cursor by its height. With top 40, receipt hidden, middle 30, document
        /// hidden and bottom 50, the origins are 0, 40 and 70.
        /// </summary>
        public void RepositionTabScanElements()
        {
            nfloat tabScanHeight = GetTabScanHeight();
            nfloat cursorPositionY = 0;

            TryDrawView(viewTabScanTop, true, ref cursorPositionY);
            // The receipt row needs both the program installed and model support; the document row
            // below uses the same rule.
            TryDrawView(viewTabScanReceiptOrganizer, InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixScanSmart) &&
                ModelInfo.scanSmartSupported, ref cursorPositionY);
            TryDrawView(viewTabScanFastFoto, true, ref cursorPositionY);
            // The MivolixScan row is always hidden here, so it never takes vertical space.
            TryDrawView(viewTabScanMivolixScan, false, ref cursorPositionY);
            TryDrawView(viewTabScanDocumentCapture, InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixDocumentCapturePro) && 
                ModelInfo.documentCaptureSupported, ref cursorPositionY);
            TryDrawView(viewTabScanBottom, true, ref cursorPositionY);
        }


        /// <summary>
        /// Shows only installed viewers: iPhoto only when Photos is absent, so at most one of the
        /// two appears, and Preview when present. It then selects the current viewer's item by
        /// name, which performs that item's action.
        /// </summary>
        private void UpdateDropdownViewers()
        {
            bool isPhotosInstalled = PhotoViewersConductor.IsViewerInstalled("Photos");

            this.menuPhotoViewers.ItemWithTitle("iPhoto").Hidden = isPhotosInstalled || !PhotoViewersConductor.IsViewerInstalled("iPhoto");
            this.menuPhotoViewers.ItemWithTitle("Photos").Hidden = !isPhotosInstalled;
            this.menuPhotoViewers.ItemWithTitle("Preview").Hidden = !PhotoViewersConductor.IsViewerInstalled("Preview");

            this.menuPhotoViewers.PerformActionForItem(this.menuPhotoViewers.IndexOf(PhotoViewersConductor.GetCurrentViewerName()));
        }

        /// <summary>
        /// AppKit controls may only be touched on the main thread, so a call from any other thread
        /// queues this same method there and returns.
        /// </summary>
        private void OnConfigChanged()
        {
			if (NSThread.Current.IsMainThread)
			{
				UpdateOutlet();
			}
			else 
			{
				BeginInvokeOnMainThread(OnConfigChanged);			
            }
		}

        /// <summary>
        /// Copies every ConfigManager value into its control, re-lays out the organizer tab and
        /// refreshes the upload tab. It runs on show, after config events and after some radio
        /// clicks, so it only sets states and positions and never adds handlers.
        /// </summary>
        private void UpdateOutlet()
        {
            Log.Debug("window_settings", "Call UpdateOutlet()");

            var isPhotosInstalled = PhotoViewersConductor.IsViewerInstalled("Photos");
            var isIPhotosInstalled = PhotoViewersConductor.IsViewerInstalled("iPhoto");

            Log.Debug("window_settings", "Is Photos installed? {0}. Is iPhoto installed? {1}. ", isPhotosInstalled, isIPhotosInstalled);

            // With neither Photos nor iPhoto the save-to radios hide and the two views below take
            // origins shifted by the radio block's height. With radios 60 high and the center view
            // 100 high: hidden gives center y = 60 and folder y = 160; shown gives center y = 0
            // and folder y = 100.
            if (!isPhotosInstalled && !isIPhotosInstalled)
            {
                this.viewRadiobuttonsSavePhotosTo.Hidden = true;
                this.viewFolderName.SetFrameOrigin(new CoreGraphics.CGPoint(0, this.viewRadiobuttonsSavePhotosTo.Frame.Height + this.viewOrganizerCenter.Frame.Height));
                this.viewOrganizerCenter.SetFrameOrigin(new CoreGraphics.CGPoint(0, this.viewRadiobuttonsSavePhotosTo.Frame.Height));
            }
            else
            {
                this.viewRadiobuttonsSavePhotosTo.Hidden = false;
                this.viewFolderName.SetFrameOrigin(new CoreGraphics.CGPoint(0, this.viewOrganizerCenter.Frame.Height));
                this.viewOrganizerCenter.SetFrameOrigin(new CoreGraphics.CGPoint(0, 0));
            }

            UpdateEnhancementBlockVisibility();

            // The two save-to cells are a pair driven by one flag, so exactly one is On; the
            // quality cells below follow the same pattern.
            this.buttonSaveToBoth.State = ConfigManager.shouldSavePhotosToApplePhotos ? NSCellStateValue.On : NSCellStateValue.Off;
            this.buttonSaveToFolder.State = ConfigManager.shouldSavePhotosToApplePhotos ? NSCellStateValue.Off : NSCellStateValue.On;

            this.checkboxShowViewNameFile.State = ConfigManager.shouldShowViewNameFile ? NSCellStateValue.On : NSCellStateValue.Off;

            this.buttonBestQuality.State = ConfigManager.shouldScanInHighResolution ? NSCellStateValue.On : NSCellStateValue.Off;
            this.buttonLowQuality.State = ConfigManager.shouldScanInHighResolution ? NSCellStateValue.Off : NSCellStateValue.On;
            this.buttonScanBackFoto.State = ConfigManager.shouldScanPhotoBack ? NSCellStateValue.On : NSCellStateValue.Off;
            this.buttonReduceStreaks.State = ConfigManager.shouldReduceWhiteStreaks ? NSCellStateValue.On : NSCellStateValue.Off;
            
            // The sensitivity slider and both its labels are usable only while backside scanning
            // is on.
            this.sliderBacksidesSensitivity.Enabled = this.labelSensitivityDescription.Enabled = this.labelSensitivityLevel.Enabled = ConfigManager.shouldScanPhotoBack;
            // The enum is cast through int so the slider position equals the enum's numeric value;
            // UpdateSensitivityValue casts back the same way.
            this.sliderBacksidesSensitivity.DoubleValue = (int)ConfigManager.blankPageRemovalScanSensitivity;
            this.buttonAutoEnchance.State = ConfigManager.isAutoEnhance ? NSCellStateValue.On : NSCellStateValue.Off;
            this.buttonRemoveRedEye.State = ConfigManager.shouldRemoveRedEyes ? NSCellStateValue.On : NSCellStateValue.Off;
            this.buttonRestoreColor.State = ConfigManager.shouldRestoreFadedColor ? NSCellStateValue.On : NSCellStateValue.Off;
            // Apply-to-original and apply-to-copy are two cells of one matrix and always take
            // opposite states.
            this.buttonApplyToScanetFoto.State = ConfigManager.shouldApplyEnchancementsToOriginal ? NSCellStateValue.On : NSCellStateValue.Off;
            this.buttonApplyToSecondCopy.State = ConfigManager.shouldApplyEnchancementsToOriginal ? NSCellStateValue.Off : NSCellStateValue.On;

            this.buttonAutoAdjustBrightnessOfEdge.State = ConfigManager.isUnevennessCorrection ?  NSCellStateValue.On : NSCellStateValue.Off ;

            // Setting the prefix field in code does not raise Changed, which follows user edits
            // only, so this refresh does not restart the hint timers.
            this.label_folder_path.StringValue = ConfigManager.rootPathToSavePhoto;
            this.field_prefix.StringValue = ConfigManager.defaultPhotoPrefixName;

            // JPEG is tag 0 and TIFF tag 1, the same mapping OnClickFileFormatSettings reads back;
            // any other file type leaves the selection unchanged.
            if (ConfigManager.fileType == ConfigManager.FileType.JPEG)
            {
                this.fileFormatSettings.SelectCell(this.fileFormatSettings.CellWithTag(0));
            }

            if (ConfigManager.fileType == ConfigManager.FileType.TIFF)
            {
                this.fileFormatSettings.SelectCell(this.fileFormatSettings.CellWithTag(1));
            }

            UpdatePhotoTypeButtonState();

            // The panel's checkbox block is shown and its no-checkbox block hidden on every
            // refresh.
            viewGDNoCheckboxes.Hidden = true;
            viewGDCheckboxes.Hidden = false;

            // The upload tab is refreshed last; with no panel open the three service checkboxes
            // fall back to On.
            UpdateCheckboxesCloudServiceSettings();
            UpdateButtonsSettingsCloudServices();
            UpdateButtonsOkAndCancel();
		}

        /// <summary>
        /// Lays out the two service buttons in two groups: under the click-to-enable label for
        /// unconfigured services and under the currently-enabled label for configured ones. The
        /// click label hides only when both are configured, the enabled label only when neither is.
        /// </summary>
        private void UpdateButtonsSettingsCloudServices()
        {
            bool areCloudServicesConfigured = ConfigManager.isGoogleDriveConfigured && ConfigManager.isDropboxConfigured;
            labelUploadClickToEnable.Hidden = areCloudServicesConfigured;
            labelUploadCurrentlyEnabled.Hidden = !(ConfigManager.isGoogleDriveConfigured || ConfigManager.isDropboxConfigured);

            // With both configured the enabled label takes the click label's place; otherwise its
            // Y is one button height plus its own height less than the click label's Y, e.g. 200 −
            // 30 − 20 = 150.
            nfloat newLabelUploadCurrentlyEnabledYValue = areCloudServicesConfigured ? labelUploadClickToEnable.Frame.Y : labelUploadClickToEnable.Frame.Y - buttonSettingsDropbox.Frame.Height - labelUploadCurrentlyEnabled.Frame.Height;
            labelUploadCurrentlyEnabled.SetFrameOrigin(new CoreGraphics.CGPoint(labelUploadClickToEnable.Frame.X, newLabelUploadCurrentlyEnabledYValue));

            // When both services are in the same group, Google Drive sits at Dropbox's right edge;
            // when they are split between groups, both share Dropbox's X.
            nfloat xPositionButtonGoogleDrive = ConfigManager.isGoogleDriveConfigured == ConfigManager.isDropboxConfigured ? buttonSettingsDropbox.Frame.Right : buttonSettingsDropbox.Frame.X;
            // Each button's Y is its group label's Y minus the button height, e.g. a label at 150
            // and a 30-high button give 120.
            nfloat yPositionButtonDropbox = (ConfigManager.isDropboxConfigured ? labelUploadCurrentlyEnabled.Frame.Y : labelUploadClickToEnable.Frame.Y) - buttonSettingsDropbox.Frame.Height;
            nfloat yPositionButtonGoogleDrive = (ConfigManager.isGoogleDriveConfigured ? labelUploadCurrentlyEnabled.Frame.Y : labelUploadClickToEnable.Frame.Y) - buttonSettingsGoogleDrive.Frame.Height;

            buttonSettingsDropbox.SetFrameOrigin(new CoreGraphics.CGPoint(buttonSettingsDropbox.Frame.X, yPositionButtonDropbox));
            buttonSettingsGoogleDrive.SetFrameOrigin(new CoreGraphics.CGPoint(xPositionButtonGoogleDrive, yPositionButtonGoogleDrive));
        }

        /// <summary>
        /// Enabled states come from the global config, checked states from the open panel's
        /// settings; with no panel open all three show On.
        /// </summary>
        private void UpdateCheckboxesCloudServiceSettings()
        {
            bool hasEnchancement = ConfigManager.hasEnchancement;

            // The original-photos checkbox is disabled only when enhancements exist and are
            // applied to the original.
            checkboxOriginalPhotosGoogleDrive.Enabled = !hasEnchancement || !ConfigManager.shouldApplyEnchancementsToOriginal;
            checkboxOriginalPhotosGoogleDrive.State = _currentSettingsBackupCloudService == null || _currentSettingsBackupCloudService.shouldSyncOriginal ? NSCellStateValue.On : NSCellStateValue.Off;

            // The enhanced checkbox is usable only while some enhancement is on, and the backsides
            // checkbox only while backside scanning is on.
            checkboxEnhancedPhotosGoogleDrive.Enabled = hasEnchancement;
            checkboxEnhancedPhotosGoogleDrive.State = _currentSettingsBackupCloudService == null || _currentSettingsBackupCloudService.shouldSyncEnhanced ? NSCellStateValue.On : NSCellStateValue.Off;

            checkboxBacksidesGoogleDrive.Enabled = ConfigManager.shouldScanPhotoBack;
            checkboxBacksidesGoogleDrive.State = _currentSettingsBackupCloudService == null || _currentSettingsBackupCloudService.shouldSyncBacksides ? NSCellStateValue.On : NSCellStateValue.Off;

        }
        /// <summary>
        /// With a service panel open, OK reads as save settings, is disabled while canSaveSettings
        /// is false, in which case the red hint shows, and Cancel hides. With no panel, OK is
        /// always enabled and Cancel shows.
        /// </summary>
        private void UpdateButtonsOkAndCancel()
        {
            buttonOk.Title = LocalizationManager.GetLocalizedString(currentSettingsBackupCloudService == null ? "button_ok" : "button_save_settings");
            bool areCheckboxesChecked = currentSettingsBackupCloudService == null || currentSettingsBackupCloudService.canSaveSettings;
            buttonOk.Enabled = areCheckboxesChecked;
            labelChooseAnyOption.Hidden = areCheckboxesChecked;

            buttonCancel.Title = LocalizationManager.GetLocalizedString("button_cancel");
            buttonCancel.Hidden = currentSettingsBackupCloudService != null;
        }

        /// <summary>
        /// Sets every translated text, then moves controls that follow a label to just past that
        /// label's text width plus a margin, so layout follows the current language.
        /// </summary>
        private void UpdateLocalization()
        {
            this.Title = LocalizationManager.GetLocalizedString("settings_title");

            labelWarningChangeNotApplied.StringValue = LocalizationManager.GetLocalizedString("change_not_applied_to_cloud_service_settings");
			labelPreviewExplanation.StringValue = LocalizationManager.GetLocalizedString("tooltip_filename_preview");

            this.buttonLowQuality.Title = LocalizationManager.GetLocalizedString("radio_button_low_quality");
            this.buttonBestQuality.Title = LocalizationManager.GetLocalizedString("radio_button_high_quality");
            this.label_photo_resolution.StringValue = LocalizationManager.GetLocalizedString("scan_my_photos_resolution");
            this.label_low_quality_hint.StringValue = LocalizationManager.GetLocalizedString("radio_button_low_quality_hint_part_one");
            this.label_low_quality_description.StringValue = LocalizationManager.GetLocalizedString("radio_button_low_quality_hint_part_two");
            this.label_hight_quality_hint.StringValue = LocalizationManager.GetLocalizedString("radio_button_high_quality_hint_part_one");
            this.label_hight_quality_description.StringValue = LocalizationManager.GetLocalizedString("radio_button_high_quality_hint_part_two");

            UpdateSensitivityDescription();
            this.buttonScanBackFoto.Title = LocalizationManager.GetLocalizedString("scan_back_of_photos");
            UpdateButtonsOkAndCancel();
            this.buttonReduceStreaks.Title = LocalizationManager.GetLocalizedString("white_streaks");
            this.labelReduceStreaksDescription.StringValue = LocalizationManager.GetLocalizedString("white_streaks_hint");

            //firmware updater
            this.labelFirmwareUpdaterDescription.StringValue = LocalizationManager.GetLocalizedString("firmware_updater_hint_mac");
            this.buttonFirmwareUpdater.Title = LocalizationManager.GetLocalizedString("button_fwupdater");

            this.buttonAutoEnchance.Title = LocalizationManager.GetLocalizedString("auto_enhance");
            this.buttonRestoreColor.Title = LocalizationManager.GetLocalizedString("restore_faded_colors");
            this.buttonRemoveRedEye.Title = LocalizationManager.GetLocalizedString("remove_red_eyes");
            this.buttonApplyToScanetFoto.Title = LocalizationManager.GetLocalizedString("apply_to_original");
            this.buttonApplyToSecondCopy.Title = LocalizationManager.GetLocalizedString("apply_to_copy");

            this.label_after_scaning_enchant.StringValue = LocalizationManager.GetLocalizedString("after_scanning");
            this.label_auto_enchanc_description.StringValue = LocalizationManager.GetLocalizedString("auto_enhance_hint");
            this.label_red_eye_description.StringValue = LocalizationManager.GetLocalizedString("remove_red_eyes_hint");
            this.label_restore_color_description.StringValue = LocalizationManager.GetLocalizedString("restore_color_hint");
            this.label_auto_enchanc_note.StringValue = LocalizationManager.GetLocalizedString("enhance_result_note");
            this.label_apply_enchan.StringValue = LocalizationManager.GetLocalizedString("apply_these_enhancements");
            this.label_original.StringValue = LocalizationManager.GetLocalizedString("original");
            this.label_enchanc.StringValue = LocalizationManager.GetLocalizedString("enhanced");
            this.label_second_foto_description.StringValue = LocalizationManager.GetLocalizedString("apply_to_copy_hint");
            this.labelImagesSimulated.StringValue = LocalizationManager.GetLocalizedString("images_simulated");

            this.label_place_my_foto.StringValue = LocalizationManager.GetLocalizedString("folder_path_hint");

            // Photos decides both the radio wording and the hint; without Photos the iPhoto
            // wording is used even if iPhoto is absent too.
            bool isApplePhotosInstalled = PhotoViewersConductor.IsViewerInstalled("Photos");

            UpdateRadiobuttonsSaveTo(isApplePhotosInstalled);

            labelHintViewingInPhotos.StringValue = LocalizationManager.GetLocalizedString(isApplePhotosInstalled ? "hint_viewing_in_photos_copy_automatically" : "hint_viewing_in_iphoto_copy_automatically");
            // Gap between a label's text end and the control placed after it.
            nfloat margin = 10;

            checkboxShowViewNameFile.Title = LocalizationManager.GetLocalizedString("prompt_me_to_name_files");
            labelYouWillBePrompted.StringValue = LocalizationManager.GetLocalizedString("after_pressing_scan_you_will_be_prompted");

            labelViewMyPhotosWith.StringValue = LocalizationManager.GetLocalizedString("after_scanning_view_photo");
            // A label at x 20 whose text is 80 wide puts the popup at 20 + 80 + 10 = 110.
            buttonPhotoViewers.SetFrameOrigin(new CoreGraphics.CGPoint(labelViewMyPhotosWith.IntrinsicContentSize.Width + labelViewMyPhotosWith.Frame.X + margin, buttonPhotoViewers.Frame.Y));

            label_folder.StringValue = LocalizationManager.GetLocalizedString("folder");
            viewButtonsChooseFolder.SetFrameOrigin(new CoreGraphics.CGPoint(label_folder.IntrinsicContentSize.Width + label_folder.Frame.X + margin, viewButtonsChooseFolder.Frame.Y));

            this.label_filename_prefix.StringValue = LocalizationManager.GetLocalizedString("file");
            viewTextFieldFileNamePrefix.SetFrameOrigin(new CoreGraphics.CGPoint(label_filename_prefix.IntrinsicContentSize.Width + label_filename_prefix.Frame.X + margin, viewTextFieldFileNamePrefix.Frame.Y));

            this.label_preview.StringValue = LocalizationManager.GetLocalizedString("preview") + " " + ConfigManager.filenameExample;
            // The localized tooltip has a {0} slot that receives the three path characters shown,
            // separated by spaces.
            this.labelHintWrongSymbol.StringValue = string.Format(LocalizationManager.GetLocalizedString("tooltip_prefix"), "\\ / :");

            // Marked for redraw so cell titles changed above repaint.
            this.qualitySettings.NeedsDisplay = this.enchancToSettings.NeedsDisplay = this.radiobuttonsSavePhotosTo.NeedsDisplay = true;

            this.labelAutomaticallyUploadToServices.StringValue = LocalizationManager.GetLocalizedString("automatically_upload_to_these_services");
            this.labelUploadClickToEnable.StringValue = LocalizationManager.GetLocalizedString("click_now_to_enable");
            this.labelUploadCurrentlyEnabled.StringValue = LocalizationManager.GetLocalizedString("currently_enabled");

            buttonReturnToUploadPhotos.Title = LocalizationManager.GetLocalizedString("button_back");
            checkboxBacksidesGoogleDrive.Title = LocalizationManager.GetLocalizedString("backsides");
            checkboxEnhancedPhotosGoogleDrive.Title = LocalizationManager.GetLocalizedString("enhanced_photos");
            checkboxOriginalPhotosGoogleDrive.Title = LocalizationManager.GetLocalizedString("original_photos");
            labelChooseAnyOption.StringValue = LocalizationManager.GetLocalizedString("label_choose_anything_what_to_upload");
            labelScanButton.StringValue = LocalizationManager.GetLocalizedString("fast_foto_scan_button");
            labelScanButtonHint.StringValue = LocalizationManager.GetLocalizedString("scan_button_hint");
            string leadingSpace = " ";
            // Each scan-target button title gets one leading space ahead of the translated text.
            buttonDocumentScanning.Title = leadingSpace + LocalizationManager.GetLocalizedString("document_scanning_main");
            labelWithDocumentCapturePro.StringValue = LocalizationManager.GetLocalizedString("with_document_capture_pro_version_one_and_half_mac");
            buttonAdvancedScanning.Title = leadingSpace + LocalizationManager.GetLocalizedString("advanced_scanning_main");
            labelWithMivolixScan.StringValue = LocalizationManager.GetLocalizedString("with_mivolix_scan_version_one_and_half");
            buttonPhotoScanning.Title = leadingSpace + LocalizationManager.GetLocalizedString("photo_scanning");
            labelWithFastFoto.StringValue = LocalizationManager.GetLocalizedString("with_fast_foto");
            buttonReceiptScanning.Title = leadingSpace + LocalizationManager.GetLocalizedString("receipt_scanning");
            labelWithReceiptOrganizer.StringValue = LocalizationManager.GetLocalizedString("with_receipt_organizer");
            labelAditionalApps.StringValue = LocalizationManager.GetLocalizedString("additional_apps");
            labelAditionalAppsHint.StringValue = LocalizationManager.GetLocalizedString("additional_apps_hint");
            labelAdditionalDocumentScanning.StringValue = LocalizationManager.GetLocalizedString("document_scanning");
            labelAdditionalWithDocumentCapture.StringValue = LocalizationManager.GetLocalizedString("with_document_capture_pro_mac");
            labelButtonChooseAndDownloadDocCapture.Title = LocalizationManager.GetLocalizedString("choose_and_download");

            labelMakeScannedDocument.StringValue = LocalizationManager.GetLocalizedString("make_scanned_main");
            labelWithFineReader.StringValue = LocalizationManager.GetLocalizedString("with_abby_fine_reader");
            labelButtonChooseAndDownloadFineReader.Title = LocalizationManager.GetLocalizedString("choose_and_download");
        }

        /// <summary>
        /// Builds the panel's keys from openedCloudServiceName, e.g. "disable_" + "google_drive"
        /// gives "disable_google_drive". Only the property setter calls it, and only with a panel
        /// open, so the name is never empty here.
        /// </summary>
        private void UpdateViewCloudServiceLocalization()
        {
            labelSelectWhatToUploadGoogleDrive.StringValue = LocalizationManager.GetLocalizedString("settings_select_what_to_upload_to_" + openedCloudServiceName);
            labelTitleGoogleDriveSettings.StringValue = LocalizationManager.GetLocalizedString(openedCloudServiceName + "_settings");

            string titleButtonDisableGoogleDriveCheckboxes = LocalizationManager.GetLocalizedString("disable_" + openedCloudServiceName);
            // Both disable buttons share the one title.
            buttonDisableGoogleDriveCheckboxes.Title =buttonDisableGoogleDrive.Title = titleButtonDisableGoogleDriveCheckboxes;
            labelCloudServiceUploadingDescription.StringValue = LocalizationManager.GetLocalizedString("uploading_description_" + openedCloudServiceName);
        }

        /// <summary>
        /// Each save-to radio shows text, an icon, then more text. The localized string must
        /// contain "{0}" where the icon goes: otherwise IndexOf gives −1 and Substring throws. For
        /// "Save to {0} now" the first label gets "Save to " and the end label " now".
        /// </summary>
        private void UpdateRadiobuttonsSaveTo(bool isPhotosInstalled)
        {
            var iconGap = 3f;

            var buttonSaveToPhotosText = LocalizationManager.GetLocalizedString(isPhotosInstalled ? "radiobutton_save_to_photos" : "radiobutton_save_to_iphoto");
            var textBeginBeforePicture = buttonSaveToPhotosText.Substring(0, buttonSaveToPhotosText.IndexOf("{0}"));
            var textBeginAfterPicture = buttonSaveToPhotosText.Substring(textBeginBeforePicture.Length + "{0}".Length);
            labelButtonSaveToPhotos.StringValue = textBeginBeforePicture;
            iconPhotoSaveToPhotos.Image = NSImage.ImageNamed(isPhotosInstalled ? "IconViewerPhoto" : "IconIphoto");
			Log.Debug("config", "About to call IntristicContentSize");
            // Where the first label's text ends: frame X plus the text's natural width, not the
            // label's frame width.
            var xPositionIconPhoto = labelButtonSaveToPhotos.IntrinsicContentSize.Width + labelButtonSaveToPhotos.Frame.X;
			Log.Debug("config", "IntristicContentSize successfully called");
            // iconGap is the 3-point gap between the first text part and the icon.
            iconPhotoSaveToPhotos.SetFrameOrigin(new CoreGraphics.CGPoint(xPositionIconPhoto + iconGap, iconPhotoSaveToPhotos.Frame.Y));
            labelButtonEndSaveToPhotos.StringValue = textBeginAfterPicture;
            // The end label starts at the text end plus the icon's width.
            labelButtonEndSaveToPhotos.SetFrameOrigin(new CoreGraphics.CGPoint(xPositionIconPhoto + iconPhotoSaveToPhotos.Frame.Width, labelButtonEndSaveToPhotos.Frame.Y));

            labelButtonSaveToFolder.StringValue = LocalizationManager.GetLocalizedString("radiobutton_save_to_folder");

            //both
            var buttonSaveToBothText = LocalizationManager.GetLocalizedString(isPhotosInstalled ? "radiobutton_save_to_photos_and_folder" : "radiobutton_save_to_iphoto_and_folder");
            // Same split and placement for the save-to-both radio, with its own labels and icon.
            var sbBeginBefore = buttonSaveToBothText.Substring(0, buttonSaveToBothText.IndexOf("{0}"));
            var sbAfter = buttonSaveToBothText.Substring(sbBeginBefore.Length + "{0}".Length);

            labelButtonSaveToBoth.StringValue = sbBeginBefore;
            iconPhotoSaveToBoth.Image = NSImage.ImageNamed(isPhotosInstalled ? "IconViewerPhoto" : "IconIphoto");
            var xPositionBeforeIcon = labelButtonSaveToBoth.IntrinsicContentSize.Width + labelButtonSaveToBoth.Frame.X;

            iconPhotoSaveToBoth.SetFrameOrigin(new CoreGraphics.CGPoint(xPositionBeforeIcon + iconGap, iconPhotoSaveToBoth.Frame.Y));

            labelButtonEndSaveToBoth.StringValue = sbAfter;
            labelButtonEndSaveToBoth.SetFrameOrigin(new CoreGraphics.CGPoint(xPositionBeforeIcon + iconPhotoSaveToBoth.Frame.Width, labelButtonEndSaveToBoth.Frame.Y));

        }

        /// <summary>
        /// The slider's double is truncated to int before the enum cast, e.g. 2.0 gives level 2;
        /// the labels are then refreshed from the stored value.
        /// </summary>
        private void UpdateSensitivityValue()
        {
            int newValue = (int)this.sliderBacksidesSensitivity.DoubleValue;
            ConfigManager.blankPageRemovalScanSensitivity = (ScanSensitivity)newValue;

            UpdateSensitivityDescription();
        }

        /// <summary>
        /// Reads the level back from ConfigManager rather than the slider, so the labels show what
        /// was stored.
        /// </summary>
        private void UpdateSensitivityDescription()
        {
            this.labelSensitivityLevel.StringValue = ScanSensitivityDescription.GetSensitivityTitle(ConfigManager.blankPageRemovalScanSensitivity);
            this.labelSensitivityDescription.StringValue = ScanSensitivityDescription.GetSensitivityDescription(ConfigManager.blankPageRemovalScanSensitivity);
        }

        /// <summary>
        /// Runs on each keystroke. The typed text is written to ConfigManager, read back, and when
        /// the stored value differs and stays under the length limit the wrong-symbol hint appears,
        /// the preview hides and a fresh three-second timer starts.
        /// </summary>
        private void OnChangedTextFieldFilePrefix(object sender, EventArgs e)
        {
            string previousPhotoPrefixName = this.field_prefix.StringValue;
            ConfigManager.defaultPhotoPrefixName = this.field_prefix.StringValue;

			// A difference here can only come from the setter storing something other than what
			// was typed; an unchanged prefix leaves the hint and timers as they are.
			if (previousPhotoPrefixName != ConfigManager.defaultPhotoPrefixName && ConfigManager.defaultPhotoPrefixName.Length < ConfigConstant.filePrefixMaxLength) 
			{
				// Running timers are stopped first, so repeated rejected keystrokes restart the
				// countdown instead of stacking fades.
				if (_timerFadingOutHintWrongSymbol != null) 
				{
					_timerFadingOutHintWrongSymbol.Stop();
					_timerFadingOutHintWrongSymbol.Dispose();
				}
				if (_timerPreFadingOut != null) 
				{
					_timerPreFadingOut.Stop();
					_timerPreFadingOut.Dispose();
				}
                // 3000 ms before fading starts; its Elapsed event runs on a pool thread.
                _timerPreFadingOut = new Timer(3000);
                _timerPreFadingOut.Elapsed += OnTimerPreFadingOut;
                _timerPreFadingOut.Start();
                // Alpha 0.85 with the 0.05 step gives 17 fade ticks, about 850 ms at 50 ms each;
                // this reset also restores a fade cut off above.
                labelHintWrongSymbol.TextColor = NSColor.FromRgba(0, 0, 0, 0.85f);
                label_preview.Hidden = true;
            }
            // The preview text is rebuilt on every keystroke even while hidden, so it is current
            // when the fade ends.
            this.label_preview.StringValue = string.Format("{0} {1}", LocalizationManager.GetLocalizedString("preview"), ConfigManager.filenameExample);
		}

        /// <summary>
        /// Runs on a pool thread after the three-second wait: starts the 50 ms repeating fade timer
        /// and retires the timer that fired.
        /// </summary>
        private void OnTimerPreFadingOut(object sender, ElapsedEventArgs e)
        {
            _timerFadingOutHintWrongSymbol = new Timer(50);
            _timerFadingOutHintWrongSymbol.Elapsed += OnTimerFadingOutElapsed;
            _timerFadingOutHintWrongSymbol.Start();
            // Stops the timer that fired; a keystroke may already have put a new one in the field.
            ((Timer)sender).Stop();
            ((Timer)sender).Dispose();
            // Clears the field only if it still holds this timer, so a newer wait timer stored by
            // a later keystroke is kept.
            System.Threading.Interlocked.CompareExchange(ref _timerPreFadingOut, null, (Timer)sender);
        }

        private void OnTimerFadingOutElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a pool thread while the label is an AppKit control, so each tick
            // queues its step on the main thread.
            BeginInvokeOnMainThread(() =>
            {
                // Each step lowers alpha by 0.05; the floor at 0 keeps a late tick from producing
                // a negative alpha.
                nfloat alphaComponent = (nfloat)Math.Max(labelHintWrongSymbol.TextColor.AlphaComponent - _deltaAlpha, 0);
                labelHintWrongSymbol.TextColor = NSColor.FromRgba(0, 0, 0, alphaComponent);

                // The test uses half a step (0.025) rather than exact zero, because float
                // subtraction from 0.85 may not land exactly on 0. A tick queued before the timer
                // was stopped finds the field already null and leaves it.
                if (Math.Abs(alphaComponent) < _deltaAlpha / 2 && _timerFadingOutHintWrongSymbol != null)
                {
                    _timerFadingOutHintWrongSymbol.Stop();
                    _timerFadingOutHintWrongSymbol.Dispose();
                    _timerFadingOutHintWrongSymbol = null;
                    // The preview comes back only when the fade completes, not when the wait timer
                    // fires.
                    label_preview.Hidden = false;
                }
            });
        }

        private void OnChangedDatePickerTag(object sender, NSDatePickerValidatorEventArgs e)
        {
            // Stores the date the picker proposes as the tag date.
            SetDateTag(e.ProposedDateValue);
        }

        /// <summary>
        /// SecondsSinceReferenceDate counts seconds from the Cocoa reference date; adding them to
        /// _referenceDate, that moment in local time, gives the DateTime. For example 864000
        /// seconds yields _referenceDate plus ten days.
        /// </summary>
        private void SetDateTag(Foundation.NSDate date)
        {
            ConfigManager.dateTag = _referenceDate.AddSeconds(date.SecondsSinceReferenceDate);
        }

        /// <summary>
        /// Builds the sample image name from three flags in a fixed order, e.g. auto-enhance and
        /// color restore give "photo_example_autoenhance_restoration", so an image must exist for
        /// each of the eight combinations. The apply-to block shows only while at least one
        /// enhancement is on.
        /// </summary>
        private void UpdateEnhancementBlockVisibility()
        {
            string imageName = "photo_example";

            if (ConfigManager.isAutoEnhance)
            {
                imageName += "_autoenhance";
            }
            if (ConfigManager.shouldRemoveRedEyes)
            {
                imageName += "_redeyes";
            }
            if (ConfigManager.shouldRestoreFadedColor)
            {
                imageName += "_restoration";
            }

            imageEnhanced.Image = NSImage.ImageNamed(imageName);

            bool isApplyEnhancementOvBlockEnabled = ConfigManager.isAutoEnhance || ConfigManager.shouldRemoveRedEyes || ConfigManager.shouldRestoreFadedColor;
            viewApplyEnhancements.Hidden = !isApplyEnhancementOvBlockEnabled;
        }

        //events
        [Action("OnClickShowViewNameFile:")]
        private void OnClickShowViewNameFile (Foundation.NSObject sender) {
            // Stored at once; like the other handlers, nothing waits for OK.
            ConfigManager.shouldShowViewNameFile = this.checkboxShowViewNameFile.State == NSCellStateValue.On;
        }

        /// <summary>
        /// Acts only on a change of tab: paints the chosen tab button white and the other four
        /// gray, hides the not-applied warning and swaps panels. tabID must be one of the five id
        /// constants, since the panel lookup throws on any other.
        /// </summary>
        void OnClickTab(string tabID)
        {
            bool shouldChangeView = _currentViewId != tabID;

            if (shouldChangeView)
            {
                if (tabID.Equals(_uploadIdentifier))
                {
                    buttonSendUpload.Layer.BackgroundColor = NSColor.White.CGColor;
                    buttonEnhancement.Layer.BackgroundColor = grayButtonColor_;
                    buttonScanSetting.Layer.BackgroundColor = grayButtonColor_;
                    buttonOrganization.Layer.BackgroundColor = grayButtonColor_;
                    buttonScanSoftware.Layer.BackgroundColor = grayButtonColor_;
                }

                if (tabID.Equals(_enhancementIdentifer))
                {
                    buttonEnhancement.Layer.BackgroundColor = NSColor.White.CGColor;
                    buttonScanSetting.Layer.BackgroundColor = grayButtonColor_;
                    buttonOrganization.Layer.BackgroundColor = grayButtonColor_;
                    buttonSendUpload.Layer.BackgroundColor = grayButtonColor_;
                    buttonScanSoftware.Layer.BackgroundColor = grayButtonColor_;
                }

                if (tabID.Equals(_scanSettingsIdentifier))
                {
                    buttonScanSetting.Layer.BackgroundColor = NSColor.White.CGColor;
                    buttonEnhancement.Layer.BackgroundColor = grayButtonColor_;
                    buttonOrganization.Layer.BackgroundColor = grayButtonColor_;
                    buttonSendUpload.Layer.BackgroundColor = grayButtonColor_;
                    buttonScanSoftware.Layer.BackgroundColor = grayButtonColor_;
                }

                if (tabID.Equals(_oranizationIdentifer))
                {
                    buttonOrganization.Layer.BackgroundColor = NSColor.White.CGColor;
                    buttonEnhancement.Layer.BackgroundColor = grayButtonColor_;
                    buttonScanSetting.Layer.BackgroundColor = grayButtonColor_;
                    buttonSendUpload.Layer.BackgroundColor = grayButtonColor_;
                    buttonScanSoftware.Layer.BackgroundColor = grayButtonColor_;
                }
                if (tabID.Equals(_scansoftwareIdentifier))
                {
                    buttonScanSoftware.Layer.BackgroundColor = NSColor.White.CGColor;
                    buttonOrganization.Layer.BackgroundColor = grayButtonColor_;
                    buttonEnhancement.Layer.BackgroundColor = grayButtonColor_;
                    buttonScanSetting.Layer.BackgroundColor = grayButtonColor_;
                    buttonSendUpload.Layer.BackgroundColor = grayButtonColor_;
                }

                viewWarningChangeNotApplied.Hidden = true;

                _currentViewId = tabID;
                // _currentViewId is updated first so the lookup uses the new id.
                SwitchView(_dictViews[_currentViewId]);
            }
        }

        /// <summary>
        /// Each of the five tab buttons routes to OnClickTab with its own id.
        /// </summary>
        [Action("OnClickSendUpload:")]
        void OnClickSendUpload(Foundation.NSObject sender)
        {
            OnClickTab(_uploadIdentifier);
        }

        [Action("OnClickEnhancement:")]
        void OnClickEnhancement(Foundation.NSObject sender)
        {
            OnClickTab(_enhancementIdentifer);
        }

        [Action("OnClickScanSetting:")]
        void OnClickScanSetting(Foundation.NSObject sender)
        {
            OnClickTab(_scanSettingsIdentifier);
        }
        [Action("OnClickOrganization:")]
        void OnClickOrganization(Foundation.NSObject sender)
        {
            OnClickTab(_oranizationIdentifer);
        }
        [Action("OnClickScanSoftware:")]
        void OnClickScanSoftware(Foundation.NSObject sender)
        {
            OnClickTab(_scansoftwareIdentifier);
        }

        /// <summary>
        /// Leaving a tab restores an open panel's snapshot even when it could be saved, then closes
        /// the panel before hiding the old panel and showing the new one.
        /// </summary>
        private void SwitchView(NSView view)
        {
            if (_currentSettingsBackupCloudService != null)
            {
                _currentSettingsBackupCloudService.RestoreSettings();
            }

            HideCloudServiceSettings();

            if (_currentView != null)
                _currentView.Hidden = true;
            view.Hidden = false;
            _currentView = view;

        }

        /// <summary>
        /// Tag 0 is folder only. Tag 1 also saves to Photos, but when Photos is installed and not
        /// set up the radios revert to folder only and the setup dialog opens. UpdateOutlet then
        /// redraws from ConfigManager in every case.
        /// </summary>
        [Action("OnClickRadiobuttonsSaveTo:")]
        void OnClickRadiobuttonsSaveTo(Foundation.NSObject sender)
        {
            switch (this.radiobuttonsSavePhotosTo.SelectedCell.Tag)
            {
                case 0:
                    ConfigManager.shouldSavePhotosToApplePhotos = false;
                    break;

                case 1:
                    if (!PhotoViewersConductor.IsViewerInstalled("Photos") || ApplePhotosUtility.GetIsPhotosSetup())
                    {
                       ConfigManager.shouldSavePhotosToApplePhotos = true;
                    }
                    else
                    {
                        this.buttonSaveToBoth.State = NSCellStateValue.Off;
                        this.buttonSaveToFolder.State = NSCellStateValue.On;
                        ShowDialogSetupPhotos();
                        // Task.Run moves to a pool thread only to queue a second UpdateOutlet on
                        // the main thread, which runs after this click, including the UpdateOutlet
                        // below, has finished.
                        Task.Run(() => BeginInvokeOnMainThread(() =>
                        {
                            UpdateOutlet();
                        }));
                    }
                   
                    break;

                default:
                    break;
            }

            UpdateOutlet();
        }

        [Action("OnQualityRadioButtonClick:")]
        void OnQualityRadioButtonClick(Foundation.NSObject sender)
        {
            // Tag 0 is standard and tag 1 high resolution; other tags change nothing.
            switch (this.qualitySettings.SelectedCell.Tag)
            {
                case 0:
                    ConfigManager.shouldScanInHighResolution = false;
                    break;

                case 1:
                    ConfigManager.shouldScanInHighResolution = true;
                    break;

                default:
                    break;
            }
        }


        [Action("OnApplyEnchanToClick:")]
        void OnApplyEnchanToClick(Foundation.NSObject sender)
        {
            // Tag 0 applies enhancements to the original and clears the warning. Tag 1 applies
            // them to a copy; the warning shows only when the window opened with apply-to-original
            // and a cloud service is configured.
            switch (this.enchancToSettings.SelectedCell.Tag)
            {
                case 0:
                    ConfigManager.shouldApplyEnchancementsToOriginal = true;
                    viewWarningChangeNotApplied.Hidden = true;
                    break;

                case 1:
                    ConfigManager.shouldApplyEnchancementsToOriginal = false;
                    if (_shouldApplyEnchancementsToOriginalInitialValue)
                    {
                        TryShowWarningChangeNotApplied();
                    }
                    else
                    {
                        viewWarningChangeNotApplied.Hidden = true;
                    }
                    break;

                default:
                    break;
            }
        }

        [Action("OnScanBackFotoClick:")]
        void OnScanBackFotoClick(Foundation.NSObject sender)
        {
            ConfigManager.shouldScanPhotoBack = this.buttonScanBackFoto.State == NSCellStateValue.On;

            // The warning shows whenever the value differs from the one at opening; clicking back
            // to that value hides it again.
            if (ConfigManager.shouldScanPhotoBack != _shouldScanPhotoBackInitialValue)
            {
                TryShowWarningChangeNotApplied();
            }
            else
            {
                viewWarningChangeNotApplied.Hidden = true;
            }
        }

        [Action("OnClickReduceStreaks:")]
        void OnClickReduceStreaks(Foundation.NSObject sender)
        {
            ConfigManager.shouldReduceWhiteStreaks = this.buttonReduceStreaks.State == NSCellStateValue.On;
        }

        [Action("OnClickFirmwareUpdater:")]
        void OnClickFirmwareUpdater(Foundation.NSObject sender)
        {
            // Detects the firmware updater by bundle id and path; if found it is started with the
            // open command, otherwise a download window opens.
            InstallationCheckerMac installationChecker = new InstallationCheckerMac();
            bool isProgramInstalled = installationChecker.CheckIsProgramInstalled(_bundleIdFirmwareUpdater, _pathToFirmwareUpdater);

            if (isProgramInstalled)
            {
                // "open -b" starts the app by bundle identifier, so the install path only matters
                // for the check.
                Process.Start(new ProcessStartInfo("open", string.Format("-b {0}", _bundleIdFirmwareUpdater)));
            }
            else
            {
                UiManager.instance.ShowWindow("window_download_firmware_updater");
            }
        }

        [Action("OnOkButtonClick:")]
        void OnOkButtonClick(Foundation.NSObject sender)
        {
            // With a service panel open, OK calls into ConfigManager with the panel's edits and
            // returns to the common upload view while the window stays open; otherwise it just
            // closes, since changes were written as they were made.
            if (this.currentSettingsBackupCloudService != null)
            {
                ConfigManager.SaveCloudServicesSettingsToRestorationPoint();
                HideCloudServiceSettings();
            } 
            else
            {
                this.Close();
            }
        }

        [Action("OnCancelButtonClick:")]
        void OnCancelButtonClick(Foundation.NSObject sender)
        {
            // Returns ConfigManager to the restore point taken in OnShow, then closes.
            ConfigManager.RestoreFromLastPoint();
            this.Close();
        }

        [Action("OnAutoEnchancClick:")]
        void OnAutoEnchancClick(Foundation.NSObject sender)
        {
            // Turning auto-enhance on while red-eye and color restore are both off makes it the
            // only enhancement, which forces apply-to-copy. From all off, this click sets
            // shouldApplyEnchancementsToOriginal to false; turning it off, or on beside another,
            // leaves that choice alone.
            ConfigManager.isAutoEnhance = this.buttonAutoEnchance.State == NSCellStateValue.On;

            if (ConfigManager.isAutoEnhance && !ConfigManager.shouldRemoveRedEyes && !ConfigManager.shouldRestoreFadedColor)
            {
                UpdateApplyEnhancementRadioButton();
            }

            UpdateEnhancementBlockVisibility();
        }

        [Action("OnShouldRemoveRedEye:")]
        void OnShouldRemoveRedEye(Foundation.NSObject sender)
        {
            // Same rule as auto-enhance: the radio is forced only when red-eye becomes the sole
            // enhancement.
            ConfigManager.shouldRemoveRedEyes = this.buttonRemoveRedEye.State == NSCellStateValue.On;
            if (ConfigManager.shouldRemoveRedEyes && !ConfigManager.isAutoEnhance && !ConfigManager.shouldRestoreFadedColor)
            {
                UpdateApplyEnhancementRadioButton();
            }
            UpdateEnhancementBlockVisibility();
        }

        [Action("OnRestoreClick:")]
        void OnRestoreClick(Foundation.NSObject sender)
        {
            // Same rule again for color restore.
            ConfigManager.shouldRestoreFadedColor = this.buttonRestoreColor.State == NSCellStateValue.On;
            if (ConfigManager.shouldRestoreFadedColor && !ConfigManager.isAutoEnhance && !ConfigManager.shouldRemoveRedEyes)
            {
                UpdateApplyEnhancementRadioButton();
            }

            UpdateEnhancementBlockVisibility();
        }

        [Action("OnChangeFotoPrefix:")]
        void OnChangeFotoPrefix(Foundation.NSObject sender)
        {
            // Runs when prefix editing ends; OnChangedTextFieldFilePrefix already stores each
            // keystroke.
            ConfigManager.defaultPhotoPrefixName = this.field_prefix.StringValue;
        }

        [Action("OnSelectFolderClick:")]
        void OnSelectFolderClick(Foundation.NSObject sender)
        {
            // The panel's start directory is the saved folder as a file URL.
            Foundation.NSUrl initialURL = Foundation.NSUrl.FromFilename(ConfigManager.rootPathToSavePhoto);
            NSOpenPanel open = new NSOpenPanel
            {
                CanChooseDirectories = true,
                CanChooseFiles = false,
                CanCreateDirectories = true,
                DirectoryUrl = initialURL
            };

            // The panel reopens whenever TrySetPathToSavePhoto rejects the choice; the loop ends
            // on an accepted folder or on Cancel, since RunModal returns 1 only for OK.
            bool wasPathSet = false;

            while (!wasPathSet && open.RunModal() == 1)
            {
                Log.Debug("path_to_save", "User wants to choose folder '{0}'.", open.Directory);
                wasPathSet = ConfigManager.TrySetPathToSavePhoto(open.Directory);
            }
        }

        [Action("OnClickDisableGoogleDrive:")]
        void OnClickDisableGoogleDrive(Foundation.NSObject sender)
        {
            // Opens the disable dialog for the open service; once ShowWindow returns, the panel
            // closes if that service is no longer configured.
            UiManager.instance.ShowWindow("window_disable_cloud_service", this.openedCloudServiceName);

            // && binds tighter than ||, so each half pairs a service type with its own configured
            // flag.
            if (_currentSettingsBackupCloudService is SettingsGoogleDrive && !ConfigManager.isGoogleDriveConfigured || _currentSettingsBackupCloudService is SettingsDropbox && !ConfigManager.isDropboxConfigured)
            {
                HideCloudServiceSettings();
            }
        }

        [Action("OnClickGoogleDriveUploadBacksides:")]
        void OnClickGoogleDriveUploadBacksides(Foundation.NSObject sender)
        {
            // These three checkbox handlers write straight into the open panel's settings object
            // and expect a panel to be open, since the checkboxes live in that panel.
            _currentSettingsBackupCloudService.shouldSyncBacksides = checkboxBacksidesGoogleDrive.State == NSCellStateValue.On;
        }

        [Action("OnClickGoogleDriveUploadEnhanced:")]
        void OnClickGoogleDriveUploadEnhanced(Foundation.NSObject sender)
        {
            _currentSettingsBackupCloudService.shouldSyncEnhanced = checkboxEnhancedPhotosGoogleDrive.State == NSCellStateValue.On;
        }

        [Action("OnClickGoogleDriveUploadOriginal:")]
        void OnClickGoogleDriveUploadOriginal(Foundation.NSObject sender)
        {
            _currentSettingsBackupCloudService.shouldSyncOriginal = checkboxOriginalPhotosGoogleDrive.State == NSCellStateValue.On;
        }

        [Action("OnClickReturnToUploadPhotos:")]
        void OnClickReturnToUploadPhotos(Foundation.NSObject sender)
        {
            // Back discards the panel's edits by restoring its snapshot before closing it.
            _currentSettingsBackupCloudService.RestoreSettings();
            HideCloudServiceSettings();
        }

        [Action("OnClickSettingsDropbox:")]
        void OnClickSettingsDropbox(Foundation.NSObject sender)
        {
            // A configured service opens its panel with a new settings object; an unconfigured one
            // starts setup instead and the view stays unchanged.
            if (ConfigManager.isDropboxConfigured)
            {
                currentSettingsBackupCloudService = new SettingsDropbox();
                viewUploadCommonSettings.Hidden = true;
                viewGoogleDriveSettings.Hidden = false;
            }
            else
            {
                DropboxManager.dropboxConfigurator.StartConfigurate();
            }
        }

        [Action("OnClickSettingsGoogleDrive:")]
        void OnClickSettingsGoogleDrive(Foundation.NSObject sender)
        {
            // Same flow for Google Drive; an unconfigured service starts the login.
            if (ConfigManager.isGoogleDriveConfigured)
            {
                currentSettingsBackupCloudService = new SettingsGoogleDrive();
                viewUploadCommonSettings.Hidden = true;
                viewGoogleDriveSettings.Hidden = false;
            }
            else
            {
                GoogleDriveUtility.Login();
            }
        }

        [Action("OnClickChooseAndDownload:")]
        void OnClickChooseAndDownload(Foundation.NSObject sender)
        {
            // Starts the software updater by bundle id when the shared checker finds it, otherwise
            // shows its download window.
            if (_installationChecker.CheckIsProgramInstalled(_bundleIdSoftwareUpdater, _pathToSoftwareUpdater))
            {
                Process.Start(new ProcessStartInfo("open", string.Format("-b {0}", _bundleIdSoftwareUpdater)));
            }
            else
            {
                UiManager.instance.ShowWindow("window_download_software_updater");
            }
        }

        [Action("OnClickAdvancedScanning:")]
        void OnClickAdvancedScanning(Foundation.NSObject sender)
        {
            // Only refreshes states; UpdateButtonsSelectedProgramState always sets this button
            // Off, so a click undoes its own toggle.
            UpdateButtonsSelectedProgramState();
        }

        [Action("OnClickDocumentScanning:")]
        void OnClickDocumentScanning(Foundation.NSObject sender)
        {
            // Each scan-target button sets the push-button target and redraws all four, so only
            // the chosen one stays On.
            PushButtonTargetInfo.SetToDocumentCapture();
            UpdateButtonsSelectedProgramState();
        }

        [Action("OnClickPhotoScanning:")]
        void OnClickPhotoScanning(Foundation.NSObject sender)
        {
            PushButtonTargetInfo.SetToFastFoto();
            UpdateButtonsSelectedProgramState();
        }
        [Action("OnClickReceiptScanning:")]
        void OnClickReceiptScanning(Foundation.NSObject sender)
        {
            PushButtonTargetInfo.SetToScanSmart();
            UpdateButtonsSelectedProgramState();
        }
        [Action("OnClickPhotoTypeNormal:")]
        void OnClickPhotoTypeNormal(Foundation.NSObject sender)
        {
            // Photo type is two flags; normal is both false, and each handler sets both so at most
            // one is true.
            ConfigManager.isPoraloidPhoto = false;
            ConfigManager.isPanoramaPhoto = false;

            UpdatePhotoTypeButtonState();
        }
        [Action("OnClickButtonPanorama:")]
        void OnClickButtonPanorama(Foundation.NSObject sender)
        {
            ConfigManager.isPoraloidPhoto = false;
            ConfigManager.isPanoramaPhoto = true;
            UpdatePhotoTypeButtonState();
        }
        [Action("OnClickButtonPolaroid:")]
        void OnClickButtonPolaroid(Foundation.NSObject sender)
        {
            ConfigManager.isPoraloidPhoto = true;
            ConfigManager.isPanoramaPhoto = false;

            UpdatePhotoTypeButtonState();
        }

        [Action("OnClickFileFormatSettings:")]
        void OnClickFileFormatSettings(Foundation.NSObject sender)
        {
            // Reads back the same tag mapping UpdateOutlet uses: 0 is JPEG, 1 is TIFF.
            if (this.fileFormatSettings.SelectedTag == 0)
            {
                ConfigManager.fileType = ConfigManager.FileType.JPEG;
            }
            if (this.fileFormatSettings.SelectedTag == 1)
            {
                ConfigManager.fileType = ConfigManager.FileType.TIFF;
            }
        }

        [Action("OnClickSliderDetectDust:")]
        void OnClickSliderDetectDust(Foundation.NSObject sender)
        {

        }
        [Action("OnClickRotateMyPhoto:")]
        void OnClickRotateMyPhoto(Foundation.NSObject sender)
        {
        }
        [Action("OnClickDetectDust:")]
        void OnClickDetectDust(Foundation.NSObject sender)
        {
        }
        [Action("OnClickAutoAdjustBrightness:")]
        void OnClickAutoAdjustBrightness(Foundation.NSObject sender)
        {
            if (this.buttonAutoAdjustBrightnessOfEdge.State == NSCellStateValue.On)
            {
                ConfigManager.isUnevennessCorrection = true;
            }
            else
            {
                ConfigManager.isUnevennessCorrection = false;
            }
        }
        /// <summary>
        /// The selected photo-type button gets the highlight background with a white title, the
        /// other two white with a black title, all with black borders. Polaroid is checked first,
        /// so it wins if both flags are true.
        /// </summary>
        private void UpdatePhotoTypeButtonState()
        {
            this.buttonPanorama.BorderColor = NSColor.FromRgb(0, 0, 0);
            this.buttonPolaroid.BorderColor = NSColor.FromRgb(0, 0, 0);
            this.buttonNormal.BorderColor = NSColor.FromRgb(0, 0, 0);
            if (ConfigManager.isPoraloidPhoto == true)
            {
                this.buttonPolaroid.BackgroundColor = NSColor.FromRgb(20, 119, 213);
                this.buttonPolaroid.TitleColor = NSColor.FromRgb(255, 255, 255);

                this.buttonPanorama.BackgroundColor = NSColor.FromRgb(255, 255, 255);
                this.buttonPanorama.TitleColor = NSColor.FromRgb(0, 0, 0);
                this.buttonNormal.BackgroundColor = NSColor.FromRgb(255, 255, 255);
                this.buttonNormal.TitleColor = NSColor.FromRgb(0, 0, 0);

            }
            else if (ConfigManager.isPanoramaPhoto == true)
            {
                this.buttonPolaroid.BackgroundColor = NSColor.FromRgb(255, 255, 255);
                this.buttonPolaroid.TitleColor = NSColor.FromRgb(0, 0, 0);

                this.buttonPanorama.BackgroundColor = NSColor.FromRgb(20, 119, 213);
                this.buttonPanorama.TitleColor = NSColor.FromRgb(255, 255, 255);
                this.buttonNormal.BackgroundColor = NSColor.FromRgb(255, 255, 255);
                this.buttonNormal.TitleColor = NSColor.FromRgb(0, 0, 0);
            }
            else
            {
                this.buttonPolaroid.BackgroundColor = NSColor.FromRgb(255, 255, 255);
                this.buttonPolaroid.TitleColor = NSColor.FromRgb(0, 0, 0);

                this.buttonPanorama.BackgroundColor = NSColor.FromRgb(255, 255, 255);
                this.buttonPanorama.TitleColor = NSColor.FromRgb(0, 0, 0);
                this.buttonNormal.BackgroundColor = NSColor.FromRgb(20, 119, 213);
                this.buttonNormal.TitleColor = NSColor.FromRgb(255, 255, 255);
            }

        }
        /// <summary>
        /// States follow PushButtonTargetInfo; the advanced button is always Off.
        /// </summary>
        private void UpdateButtonsSelectedProgramState()
        {
            this.buttonDocumentScanning.State = PushButtonTargetInfo.IsDocumentCapture() ? NSCellStateValue.On : NSCellStateValue.Off;
            this.buttonAdvancedScanning.State = NSCellStateValue.Off;
            this.buttonPhotoScanning.State = PushButtonTargetInfo.IsFastFoto() ? NSCellStateValue.On : NSCellStateValue.Off;
            this.buttonReceiptScanning.State = PushButtonTargetInfo.IsScanSmart() ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        /// <summary>
        /// Sums top and bottom heights plus one row height per program: one base row plus one for
        /// each of the two installed programs checked. With top 40, bottom 50, row 30 and one extra
        /// program: 40 + 50 + 2 × 30 = 150.
        /// </summary>
        private nfloat GetTabScanHeight()
        {
            nfloat height = viewTabScanBottom.Frame.Height + viewTabScanTop.Frame.Height;
            int programCount = 1;

            if(InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixDocumentCapturePro))
            {
                programCount++;
            }
            if (InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixScan))
            {
                programCount++;
            }

            height += viewTabScanFastFoto.Frame.Height * programCount;
            return height;
        }

        /// <summary>
        /// A hidden view keeps its old origin and adds nothing to the cursor.
        /// </summary>
        private void TryDrawView(NSView view, bool isViewVisible, ref nfloat cursorPositionY)
        {
            view.Hidden = !isViewVisible;

            if (isViewVisible)
            {
                view.SetFrameOrigin(new CoreGraphics.CGPoint(0, cursorPositionY));
                cursorPositionY += view.Frame.Height;
            }
        }

        /// <summary>
        /// Goes through the property, so OK and Cancel return to their normal mode. It does not
        /// restore the snapshot; callers that discard edits restore first.
        /// </summary>
        private void HideCloudServiceSettings()
        {
            currentSettingsBackupCloudService = null;
            viewGoogleDriveSettings.Hidden = true;
            viewUploadCommonSettings.Hidden = false;
        }

        private void ShowDialogSetupPhotos()
        {
			// Opens the dialog that reports Photos is not set up.
			UiManager.instance.ShowWindow("window_cancel", DialogCancelType.PhotosIsNotSetup);
        }

        /// <summary>
        /// Shows the warning only when at least one cloud service is configured and returns whether
        /// it did; it never hides the warning, so callers do that.
        /// </summary>
        private bool TryShowWarningChangeNotApplied()
        {
            bool isShown = false;

            if (ConfigManager.isGoogleDriveConfigured || ConfigManager.isDropboxConfigured)
            {
                viewWarningChangeNotApplied.Hidden = false;
                isShown = true;
            }

            return isShown;
        }

        /// <summary>
        /// Forces apply-to-copy and shows or hides the warning by the same rule as tag 1 in
        /// OnApplyEnchanToClick.
        /// </summary>
        private void UpdateApplyEnhancementRadioButton()
        {
            ConfigManager.shouldApplyEnchancementsToOriginal = false;

            if (_shouldApplyEnchancementsToOriginalInitialValue)
            {
                TryShowWarningChangeNotApplied();
            }
            else
            {
                viewWarningChangeNotApplied.Hidden = true;
            }
        }
        #endregion
        #region Fields
        #region Static fields
        /// <summary>
        /// The Cocoa reference date in local time; SetDateTag adds NSDate seconds to it.
        /// </summary>
        static readonly DateTime _referenceDate = TimeZone.CurrentTimeZone.ToLocalTime(
                            new DateTime(2001, 1, 1, 0, 0, 0));
        /// <summary>
        /// Shared gray for the tab strip and unselected tab buttons.
        /// </summary>
        static CoreGraphics.CGColor grayButtonColor_ = NSColor.FromRgb(236, 236, 236).CGColor;
        #endregion
        #region Private variables
        /// <summary>
        /// Alpha removed per 50 ms fade tick.
        /// </summary>
        private System.nfloat _deltaAlpha = 0.05f;
        /// <summary>
        /// Panel shown now; SwitchView hides it when another tab opens.
        /// </summary>
        private NSView _currentView;
        /// <summary>
        /// Internal id of the shown tab; empty until the first OnClickTab.
        /// </summary>
        private string _currentViewId;
        /// <summary>
        /// Repeating fade timer, null when no fade runs; it is set on a pool thread and cleared on
        /// the main thread.
        /// </summary>
        private Timer _timerFadingOutHintWrongSymbol;
        /// <summary>
        /// The three-second wait timer; each qualifying keystroke replaces it.
        /// </summary>
        private Timer _timerPreFadingOut;
        /// <summary>
        /// Public tab names from OnShow mapped to internal ids.
        /// </summary>
        Dictionary<string, string> _dictViewIds = new Dictionary<string, string>();
        Dictionary<string, NSView> _dictViews = new Dictionary<string, NSView>();
        /// <summary>
        /// Backing field of currentSettingsBackupCloudService; writing it directly skips the
        /// refresh the property performs.
        /// </summary>
        private SettingsCloudService _currentSettingsBackupCloudService;
        /// <summary>
        /// Values read in OnShow to decide when the not-applied warning shows.
        /// </summary>
        private bool _shouldScanPhotoBackInitialValue;
        private bool _shouldApplyEnchancementsToOriginalInitialValue;
        /// <summary>
        /// Bundle identifiers and install paths used to detect and start the two updaters.
        /// </summary>
        private readonly string _bundleIdSoftwareUpdater = "com.mivolix.MIVOLIX_Software_Updater";
        private readonly string _bundleIdFirmwareUpdater = "com.mivolix.firmwareupdater";
        const string _pathToSoftwareUpdater = "/Applications/Mivolix Software/MIVOLIX Software Updater.app";
        const string _pathToFirmwareUpdater = "/Applications/FastFoto.app/Contents/Resources/Firmware Updater/Mivolix Firmware Updater.app";
        private InstallationCheckerMac _installationChecker;
        #endregion Private variables

        #endregion Fields

        #region  Private variables
        /// <summary>
        /// Internal tab ids: the values of _dictViewIds and the keys of _dictViews.
        /// </summary>
        const string _oranizationIdentifer = "organization";
        const string _enhancementIdentifer = "enhancement";
        const string _scanSettingsIdentifier = "scanSettings";
        const string _uploadIdentifier = "upload";
        const string _scansoftwareIdentifier = "scansoftware";
        #endregion

        #region Properties
        /// <summary>
        /// Outlets are connected by AppKit when the nib loads and are null before AwakeFromNib.
        /// </summary>
        [Outlet]
        NSImageView iconPhotoSaveToPhotos
        {
            get;
            set;
        }

        [Outlet]
        NSImageView iconPhotoSaveToBoth
        {
            get;
            set;
        }
        #endregion Properties

        #region Outlets
        /// <summary>
        /// Names must match the nib's connections; each outlet is released in
        /// ReleaseDesignerOutlets.
        /// </summary>
        [Outlet] NSButton buttonAdvancedScanning { get; set; }
        [Outlet] NSButtonCell buttonApplyToScanetFoto { get; set; }
        [Outlet] NSButtonCell buttonApplyToSecondCopy { get; set; }
        [Outlet] NSButton buttonAutoAdjustBrightnessOfEdge { get; set; }
        [Outlet] NSButton buttonAutoEnchance { get; set; }
        [Outlet] NSButtonCell buttonBestQuality { get; set; }
        [Outlet] NSButton buttonCancel { get; set; }
        [Outlet] NSButton buttonDetectDust { get; set; }
        [Outlet] NSButton buttonDisableGoogleDrive { get; set; }
        [Outlet] NSButton buttonDisableGoogleDriveCheckboxes { get; set; }
        [Outlet] NSButton buttonDocumentScanning { get; set; }
        [Outlet] NSButton buttonEnhancement { get; set; }
        [Outlet] NSButton buttonFirmwareUpdater { get; set; }
        [Outlet] NSButtonCell buttonJpeg { get; set; }
        [Outlet] NSButtonCell buttonLowQuality { get; set; }
        [Outlet] NSButton buttonOk { get; set; }
        [Outlet] NSButton buttonOrganization { get; set; }
        [Outlet] NSButton buttonPhotoScanning { get; set; }
        [Outlet] NSButton buttonPhotoTypeNormal { get; set; }
        [Outlet] NSPopUpButton buttonPhotoViewers { get; set; }
        [Outlet] NSButton buttonReceiptScanning { get; set; }
        [Outlet] NSButton buttonReduceStreaks { get; set; }
        [Outlet] NSButton buttonRemoveRedEye { get; set; }
        [Outlet] NSButton buttonRestoreColor { get; set; }
        [Outlet] NSButton buttonReturnToUploadPhotos { get; set; }
        [Outlet] NSButton buttonRotateMyPhoto { get; set; }
        [Outlet] NSButtonCell buttonSaveToBoth { get; set; }
        [Outlet] NSButtonCell buttonSaveToFolder { get; set; }
        [Outlet] NSButton buttonScanBackFoto { get; set; }
        [Outlet] NSButton buttonScanSetting { get; set; }
        [Outlet] NSButton buttonScanSoftware { get; set; }
        [Outlet] NSButton buttonSendUpload { get; set; }
        [Outlet] NSView buttonSettingsDropbox { get; set; }
        [Outlet] NSView buttonSettingsGoogleDrive { get; set; }
        [Outlet] NSButtonCell buttonSuperQuality { get; set; }
        [Outlet] NSButtonCell buttonTiff { get; set; }
        [Outlet] NSButton checkboxBacksidesGoogleDrive { get; set; }
        [Outlet] NSButton checkboxEnhancedPhotosGoogleDrive { get; set; }
        [Outlet] NSButton checkboxOriginalPhotosGoogleDrive { get; set; }
        [Outlet] NSButton checkboxShowViewNameFile { get; set; }
        [Outlet] NSMatrix enchancToSettings { get; set; }
        [Outlet] NSTextField field_prefix { get; set; }
        [Outlet] NSMatrix fileFormatSettings { get; set; }
        [Outlet] NSImageView imageEnhanced { get; set; }
        [Outlet] NSTextField label_after_scaning_enchant { get; set; }
        [Outlet] NSTextField label_apply_enchan { get; set; }
        [Outlet] NSTextField label_auto_enchanc_description { get; set; }
        [Outlet] NSTextField label_auto_enchanc_note { get; set; }
        [Outlet] NSTextField label_enchanc { get; set; }
        [Outlet] NSTextField label_filename_prefix { get; set; }
        [Outlet] NSTextField label_folder { get; set; }
        [Outlet] NSTextField label_folder_path { get; set; }
        [Outlet] NSTextField label_hight_quality_description { get; set; }
        [Outlet] NSTextField label_hight_quality_hint { get; set; }
        [Outlet] NSTextField label_low_quality_description { get; set; }
        [Outlet] NSTextField label_low_quality_hint { get; set; }
        [Outlet] NSTextField label_original { get; set; }
        [Outlet] NSTextField label_photo_resolution { get; set; }
        [Outlet] NSTextField label_place_my_foto { get; set; }
        [Outlet] NSTextField label_preview { get; set; }
        [Outlet] NSTextField label_red_eye_description { get; set; }
        [Outlet] NSTextField label_restore_color_description { get; set; }
        [Outlet] NSTextField label_second_foto_description { get; set; }
        [Outlet] NSTextField labelAdditionalDocumentScanning { get; set; }
        [Outlet] NSTextField labelAdditionalWithDocumentCapture { get; set; }
        [Outlet] NSTextField labelAditionalApps { get; set; }
        [Outlet] NSTextField labelAditionalAppsHint { get; set; }
        [Outlet] NSTextField labelAutoAdjustBrightnessHint { get; set; }
        [Outlet] NSTextField labelAutomaticallyUploadToServices { get; set; }
        [Outlet] NSButton labelButtonChooseAndDownloadDocCapture { get; set; }
        [Outlet] NSButton labelButtonChooseAndDownloadFineReader { get; set; }
        [Outlet] NSTextField labelButtonEndSaveToBoth { get; set; }
        [Outlet] NSTextField labelButtonEndSaveToPhotos { get; set; }
        [Outlet] NSTextField labelButtonSaveToBoth { get; set; }
        [Outlet] NSTextField labelButtonSaveToFolder { get; set; }
        [Outlet] NSTextField labelButtonSaveToPhotos { get; set; }
        [Outlet] NSTextField labelChooseAnyOption { get; set; }
        [Outlet] NSTextField labelCloudServiceUploadingDescription { get; set; }
        [Outlet] NSTextField labelDefaultPrefixWillBeUsed { get; set; }
        [Outlet] NSTextField labelDetectDustHigh { get; set; }
        [Outlet] NSTextField labelDetectDustHint { get; set; }
        [Outlet] NSTextField labelDetectDustLow { get; set; }
        [Outlet] NSTextField labelFileFormatOfMyPhoto { get; set; }
        [Outlet] NSTextField labelFirmwareUpdaterDescription { get; set; }
        [Outlet] NSTextField labelHintViewingInPhotos { get; set; }
        [Outlet] NSTextField labelHintWrongSymbol { get; set; }
        [Outlet] NSTextField labelImagesSimulated { get; set; }
        [Outlet] NSTextField labelImportToOtherServices { get; set; }
        [Outlet] NSTextField labelMakeScannedDocument { get; set; }
        [Outlet] NSTextField labelPreviewExplanation { get; set; }
        [Outlet] NSTextField labelReduceStreaksDescription { get; set; }
        [Outlet] NSTextField labelRotateMyPhotoHint { get; set; }
        [Outlet] NSTextField labelScanButton { get; set; }
        [Outlet] NSTextField labelScanButtonHint { get; set; }
        [Outlet] NSTextField labelSelectWhatToUploadGoogleDrive { get; set; }
        [Outlet] NSTextField labelSensitivityDescription { get; set; }
        [Outlet] NSTextField labelSensitivityLevel { get; set; }
        [Outlet] NSTextField labelSuperQualityDescription { get; set; }
        [Outlet] NSTextField labelSuperQualityHint { get; set; }
        [Outlet] NSTextField labelTitleGoogleDriveSettings { get; set; }
        [Outlet] NSTextField labelTypeOfYourPhoto { get; set; }
        [Outlet] NSTextField labelUploadClickToEnable { get; set; }
        [Outlet] NSTextField labelUploadCurrentlyEnabled { get; set; }
        [Outlet] NSTextField labelViewMyPhotosWith { get; set; }
        [Outlet] NSTextField labelWarningChangeNotApplied { get; set; }
        [Outlet] NSTextField labelWithDocumentCapturePro { get; set; }
        [Outlet] NSTextField labelWithMivolixScan { get; set; }
        [Outlet] NSTextField labelWithFastFoto { get; set; }
        [Outlet] NSTextField labelWithFineReader { get; set; }
        [Outlet] NSTextField labelWithReceiptOrganizer { get; set; }
        [Outlet] NSTextField labelYouWillBePrompted { get; set; }
        [Outlet] NSMenu menuPhotoViewers { get; set; }
        [Outlet] NSMatrix qualitySettings { get; set; }
        [Outlet] NSMatrix radiobuttonsSavePhotosTo { get; set; }
        [Outlet] NSSlider sliderBacksidesSensitivity { get; set; }
        [Outlet] NSSlider sliderDetetDustLevel { get; set; }
        [Outlet] NSView view_enchancment { get; set; }
        [Outlet] NSView view_organizer { get; set; }
        [Outlet] NSView view_scanAppSettings { get; set; }
        [Outlet] NSView view_Settings { get; set; }
        [Outlet] NSView viewAbbyyFineReader { get; set; }
        [Outlet] NSView viewAdditionalDocumentScanning { get; set; }
        [Outlet] NSView viewAdditionalFineReader { get; set; }
        [Outlet] NSView viewApplyEnhancements { get; set; }
        [Outlet] NSView viewButtonsChooseFolder { get; set; }
        [Outlet] NSView viewDocumentCapture { get; set; }
        [Outlet] NSView viewDocumentCapturePro { get; set; }
        [Outlet] NSView viewFastFoto { get; set; }
        [Outlet] NSView viewFolderName { get; set; }
        [Outlet] NSView viewGDCheckboxes { get; set; }
        [Outlet] NSView viewGDNoCheckboxes { get; set; }
        [Outlet] NSView viewGoogleDriveSettings { get; set; }
        [Outlet] NSView viewLeftsideTab { get; set; }
        [Outlet] NSView viewOrganizerCenter { get; set; }
        [Outlet] NSView viewRadiobuttonsSavePhotosTo { get; set; }
        [Outlet] NSView viewReceiptOrganizer { get; set; }
        [Outlet] NSView viewScan { get; set; }
        [Outlet] NSView viewTabScanBottom { get; set; }
        [Outlet] NSView viewTabScanDocumentCapture { get; set; }
        [Outlet] NSView viewTabScanMivolixScan { get; set; }
        [Outlet] NSView viewTabScanFastFoto { get; set; }
        [Outlet] NSView viewTabScanReceiptOrganizer { get; set; }
        [Outlet] NSView viewTabScanTop { get; set; }
        [Outlet] NSView viewTextFieldFileNamePrefix { get; set; }
        [Outlet] NSView viewUpload { get; set; }
        [Outlet] NSView viewUploadCommonSettings { get; set; }
        [Outlet] NSView viewWarningChangeNotApplied { get; set; }
        #endregion Outlets

        /// <summary>
        /// Custom photo-type buttons whose border, background and title colors
        /// UpdatePhotoTypeButtonState sets.
        /// </summary>
        [Outlet]
        FastFotoMac.View.PhotoTypeButton buttonNormal { get; set; }

        [Outlet]
        FastFotoMac.View.PhotoTypeButton buttonPolaroid { get; set; }

        [Outlet]
        FastFotoMac.View.PhotoTypeButton buttonPanorama { get; set; }

        /// <summary>
        /// Disposes each outlet's managed wrapper and nulls the property; the null checks make a
        /// repeat call do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (buttonAdvancedScanning != null) { buttonAdvancedScanning.Dispose(); buttonAdvancedScanning = null; }
            if (buttonApplyToScanetFoto != null) { buttonApplyToScanetFoto.Dispose(); buttonApplyToScanetFoto = null; }
            if (buttonApplyToSecondCopy != null) { buttonApplyToSecondCopy.Dispose(); buttonApplyToSecondCopy = null; }
            if (buttonAutoAdjustBrightnessOfEdge != null) { buttonAutoAdjustBrightnessOfEdge.Dispose(); buttonAutoAdjustBrightnessOfEdge = null; }
            if (buttonAutoEnchance != null) { buttonAutoEnchance.Dispose(); buttonAutoEnchance = null; }
            if (buttonBestQuality != null) { buttonBestQuality.Dispose(); buttonBestQuality = null; }
            if (buttonCancel != null) { buttonCancel.Dispose(); buttonCancel = null; }
            if (buttonDetectDust != null) { buttonDetectDust.Dispose(); buttonDetectDust = null; }
            if (buttonDisableGoogleDrive != null) { buttonDisableGoogleDrive.Dispose(); buttonDisableGoogleDrive = null; }
            if (buttonDisableGoogleDriveCheckboxes != null) { buttonDisableGoogleDriveCheckboxes.Dispose(); buttonDisableGoogleDriveCheckboxes = null; }
            if (buttonDocumentScanning != null) { buttonDocumentScanning.Dispose(); buttonDocumentScanning = null; }
            if (buttonEnhancement != null) { buttonEnhancement.Dispose(); buttonEnhancement = null; }
            if (buttonFirmwareUpdater != null) { buttonFirmwareUpdater.Dispose(); buttonFirmwareUpdater = null; }
            if (buttonJpeg != null) { buttonJpeg.Dispose(); buttonJpeg = null; }
            if (buttonLowQuality != null) { buttonLowQuality.Dispose(); buttonLowQuality = null; }
            if (buttonOk != null) { buttonOk.Dispose(); buttonOk = null; }
            if (buttonOrganization != null) { buttonOrganization.Dispose(); buttonOrganization = null; }
            if (buttonPanorama != null) { buttonPanorama.Dispose(); buttonPanorama = null; }
            if (buttonPhotoScanning != null) { buttonPhotoScanning.Dispose(); buttonPhotoScanning = null; }
            if (buttonPhotoTypeNormal != null) { buttonPhotoTypeNormal.Dispose(); buttonPhotoTypeNormal = null; }
            if (buttonPhotoViewers != null) { buttonPhotoViewers.Dispose(); buttonPhotoViewers = null; }
            if (buttonPolaroid != null) { buttonPolaroid.Dispose(); buttonPolaroid = null; }
            if (buttonReceiptScanning != null) { buttonReceiptScanning.Dispose(); buttonReceiptScanning = null; }
            if (buttonReduceStreaks != null) { buttonReduceStreaks.Dispose(); buttonReduceStreaks = null; }
            if (buttonRemoveRedEye != null) { buttonRemoveRedEye.Dispose(); buttonRemoveRedEye = null; }
            if (buttonRestoreColor != null) { buttonRestoreColor.Dispose(); buttonRestoreColor = null; }
            if (buttonReturnToUploadPhotos != null) { buttonReturnToUploadPhotos.Dispose(); buttonReturnToUploadPhotos = null; }
            if (buttonRotateMyPhoto != null) { buttonRotateMyPhoto.Dispose(); buttonRotateMyPhoto = null; }
            if (buttonSaveToBoth != null) { buttonSaveToBoth.Dispose(); buttonSaveToBoth = null; }
            if (buttonSaveToFolder != null) { buttonSaveToFolder.Dispose(); buttonSaveToFolder = null; }
            if (buttonScanBackFoto != null) { buttonScanBackFoto.Dispose(); buttonScanBackFoto = null; }
            if (buttonScanSetting != null) { buttonScanSetting.Dispose(); buttonScanSetting = null; }
            if (buttonScanSoftware != null) { buttonScanSoftware.Dispose(); buttonScanSoftware = null; }
            if (buttonSendUpload != null) { buttonSendUpload.Dispose(); buttonSendUpload = null; }
            if (buttonSettingsDropbox != null) { buttonSettingsDropbox.Dispose(); buttonSettingsDropbox = null; }
            if (buttonSettingsGoogleDrive != null) { buttonSettingsGoogleDrive.Dispose(); buttonSettingsGoogleDrive = null; }
            if (buttonSuperQuality != null) { buttonSuperQuality.Dispose(); buttonSuperQuality = null; }
            if (buttonTiff != null) { buttonTiff.Dispose(); buttonTiff = null; }
            if (checkboxBacksidesGoogleDrive != null) { checkboxBacksidesGoogleDrive.Dispose(); checkboxBacksidesGoogleDrive = null; }
            if (checkboxEnhancedPhotosGoogleDrive != null) { checkboxEnhancedPhotosGoogleDrive.Dispose(); checkboxEnhancedPhotosGoogleDrive = null; }
            if (checkboxOriginalPhotosGoogleDrive != null) { checkboxOriginalPhotosGoogleDrive.Dispose(); checkboxOriginalPhotosGoogleDrive = null; }
            if (checkboxShowViewNameFile != null) { checkboxShowViewNameFile.Dispose(); checkboxShowViewNameFile = null; }
            if (enchancToSettings != null) { enchancToSettings.Dispose(); enchancToSettings = null; }
            if (field_prefix != null) { field_prefix.Dispose(); field_prefix = null; }
            if (fileFormatSettings != null) { fileFormatSettings.Dispose(); fileFormatSettings = null; }
            if (iconPhotoSaveToBoth != null) { iconPhotoSaveToBoth.Dispose(); iconPhotoSaveToBoth = null; }
            if (iconPhotoSaveToPhotos != null) { iconPhotoSaveToPhotos.Dispose(); iconPhotoSaveToPhotos = null; }
            if (imageEnhanced != null) { imageEnhanced.Dispose(); imageEnhanced = null; }
            if (label_after_scaning_enchant != null) { label_after_scaning_enchant.Dispose(); label_after_scaning_enchant = null; }
            if (label_apply_enchan != null) { label_apply_enchan.Dispose(); label_apply_enchan = null; }
            if (label_auto_enchanc_description != null) { label_auto_enchanc_description.Dispose(); label_auto_enchanc_description = null; }
            if (label_auto_enchanc_note != null) { label_auto_enchanc_note.Dispose(); label_auto_enchanc_note = null; }
            if (label_enchanc != null) { label_enchanc.Dispose(); label_enchanc = null; }
            if (label_filename_prefix != null) { label_filename_prefix.Dispose(); label_filename_prefix = null; }
            if (label_folder != null) { label_folder.Dispose(); label_folder = null; }
            if (label_folder_path != null) { label_folder_path.Dispose(); label_folder_path = null; }
            if (label_hight_quality_description != null) { label_hight_quality_description.Dispose(); label_hight_quality_description = null; }
            if (label_hight_quality_hint != null) { label_hight_quality_hint.Dispose(); label_hight_quality_hint = null; }
            if (label_low_quality_description != null) { label_low_quality_description.Dispose(); label_low_quality_description = null; }
            if (label_low_quality_hint != null) { label_low_quality_hint.Dispose(); label_low_quality_hint = null; }
            if (label_original != null) { label_original.Dispose(); label_original = null; }
            if (label_photo_resolution != null) { label_photo_resolution.Dispose(); label_photo_resolution = null; }
            if (label_place_my_foto != null) { label_place_my_foto.Dispose(); label_place_my_foto = null; }
            if (label_preview != null) { label_preview.Dispose(); label_preview = null; }
            if (label_red_eye_description != null) { label_red_eye_description.Dispose(); label_red_eye_description = null; }
            if (label_restore_color_description != null) { label_restore_color_description.Dispose(); label_restore_color_description = null; }
            if (label_second_foto_description != null) { label_second_foto_description.Dispose(); label_second_foto_description = null; }
            if (labelAdditionalDocumentScanning != null) { labelAdditionalDocumentScanning.Dispose(); labelAdditionalDocumentScanning = null; }
            if (labelAdditionalWithDocumentCapture != null) { labelAdditionalWithDocumentCapture.Dispose(); labelAdditionalWithDocumentCapture = null; }
            if (labelAditionalApps != null) { labelAditionalApps.Dispose(); labelAditionalApps = null; }
            if (labelAditionalAppsHint != null) { labelAditionalAppsHint.Dispose(); labelAditionalAppsHint = null; }
            if (labelAutoAdjustBrightnessHint != null) { labelAutoAdjustBrightnessHint.Dispose(); labelAutoAdjustBrightnessHint = null; }
            if (labelAutomaticallyUploadToServices != null) { labelAutomaticallyUploadToServices.Dispose(); labelAutomaticallyUploadToServices = null; }
            if (labelButtonChooseAndDownloadDocCapture != null) { labelButtonChooseAndDownloadDocCapture.Dispose(); labelButtonChooseAndDownloadDocCapture = null; }
            if (labelButtonChooseAndDownloadFineReader != null) { labelButtonChooseAndDownloadFineReader.Dispose(); labelButtonChooseAndDownloadFineReader = null; }
            if (labelButtonEndSaveToBoth != null) { labelButtonEndSaveToBoth.Dispose(); labelButtonEndSaveToBoth = null; }
            if (labelButtonEndSaveToPhotos != null) { labelButtonEndSaveToPhotos.Dispose(); labelButtonEndSaveToPhotos = null; }
            if (labelButtonSaveToBoth != null) { labelButtonSaveToBoth.Dispose(); labelButtonSaveToBoth = null; }
            if (labelButtonSaveToFolder != null) { labelButtonSaveToFolder.Dispose(); labelButtonSaveToFolder = null; }
            if (labelButtonSaveToPhotos != null) { labelButtonSaveToPhotos.Dispose(); labelButtonSaveToPhotos = null; }
            if (labelChooseAnyOption != null) { labelChooseAnyOption.Dispose(); labelChooseAnyOption = null; }
            if (labelCloudServiceUploadingDescription != null) { labelCloudServiceUploadingDescription.Dispose(); labelCloudServiceUploadingDescription = null; }
            if (labelDefaultPrefixWillBeUsed != null) { labelDefaultPrefixWillBeUsed.Dispose(); labelDefaultPrefixWillBeUsed = null; }
            if (labelDetectDustHigh != null) { labelDetectDustHigh.Dispose(); labelDetectDustHigh = null; }
            if (labelDetectDustHint != null) { labelDetectDustHint.Dispose(); labelDetectDustHint = null; }
            if (labelDetectDustLow != null) { labelDetectDustLow.Dispose(); labelDetectDustLow = null; }
            if (labelFileFormatOfMyPhoto != null) { labelFileFormatOfMyPhoto.Dispose(); labelFileFormatOfMyPhoto = null; }
            if (labelFirmwareUpdaterDescription != null) { labelFirmwareUpdaterDescription.Dispose(); labelFirmwareUpdaterDescription = null; }
            if (labelHintViewingInPhotos != null) { labelHintViewingInPhotos.Dispose(); labelHintViewingInPhotos = null; }
            if (labelHintWrongSymbol != null) { labelHintWrongSymbol.Dispose(); labelHintWrongSymbol = null; }
            if (labelImagesSimulated != null) { labelImagesSimulated.Dispose(); labelImagesSimulated = null; }
            if (labelImportToOtherServices != null) { labelImportToOtherServices.Dispose(); labelImportToOtherServices = null; }
            if (labelMakeScannedDocument != null) { labelMakeScannedDocument.Dispose(); labelMakeScannedDocument = null; }
            if (labelPreviewExplanation != null) { labelPreviewExplanation.Dispose(); labelPreviewExplanation = null; }
            if (labelReduceStreaksDescription != null) { labelReduceStreaksDescription.Dispose(); labelReduceStreaksDescription = null; }
            if (labelRotateMyPhotoHint != null) { labelRotateMyPhotoHint.Dispose(); labelRotateMyPhotoHint = null; }
            if (labelScanButton != null) { labelScanButton.Dispose(); labelScanButton = null; }
            if (labelScanButtonHint != null) { labelScanButtonHint.Dispose(); labelScanButtonHint = null; }
            if (labelSelectWhatToUploadGoogleDrive != null) { labelSelectWhatToUploadGoogleDrive.Dispose(); labelSelectWhatToUploadGoogleDrive = null; }
            if (labelSensitivityDescription != null) { labelSensitivityDescription.Dispose(); labelSensitivityDescription = null; }
            if (labelSensitivityLevel != null) { labelSensitivityLevel.Dispose(); labelSensitivityLevel = null; }
            if (labelSuperQualityDescription != null) { labelSuperQualityDescription.Dispose(); labelSuperQualityDescription = null; }
            if (labelSuperQualityHint != null) { labelSuperQualityHint.Dispose(); labelSuperQualityHint = null; }
            if (labelTitleGoogleDriveSettings != null) { labelTitleGoogleDriveSettings.Dispose(); labelTitleGoogleDriveSettings = null; }
            if (labelTypeOfYourPhoto != null) { labelTypeOfYourPhoto.Dispose(); labelTypeOfYourPhoto = null; }
            if (labelUploadClickToEnable != null) { labelUploadClickToEnable.Dispose(); labelUploadClickToEnable = null; }
            if (labelUploadCurrentlyEnabled != null) { labelUploadCurrentlyEnabled.Dispose(); labelUploadCurrentlyEnabled = null; }
            if (labelViewMyPhotosWith != null) { labelViewMyPhotosWith.Dispose(); labelViewMyPhotosWith = null; }
            if (labelWarningChangeNotApplied != null) { labelWarningChangeNotApplied.Dispose(); labelWarningChangeNotApplied = null; }
            if (labelWithDocumentCapturePro != null) { labelWithDocumentCapturePro.Dispose(); labelWithDocumentCapturePro = null; }
            if (labelWithMivolixScan != null) { labelWithMivolixScan.Dispose(); labelWithMivolixScan = null; }
            if (labelWithFastFoto != null) { labelWithFastFoto.Dispose(); labelWithFastFoto = null; }
            if (labelWithFineReader != null) { labelWithFineReader.Dispose(); labelWithFineReader = null; }
            if (labelWithReceiptOrganizer != null) { labelWithReceiptOrganizer.Dispose(); labelWithReceiptOrganizer = null; }
            if (labelYouWillBePrompted != null) { labelYouWillBePrompted.Dispose(); labelYouWillBePrompted = null; }
            if (menuPhotoViewers != null) { menuPhotoViewers.Dispose(); menuPhotoViewers = null; }
            if (qualitySettings != null) { qualitySettings.Dispose(); qualitySettings = null; }
            if (radiobuttonsSavePhotosTo != null) { radiobuttonsSavePhotosTo.Dispose(); radiobuttonsSavePhotosTo = null; }
            if (sliderBacksidesSensitivity != null) { sliderBacksidesSensitivity.Dispose(); sliderBacksidesSensitivity = null; }
            if (sliderDetetDustLevel != null) { sliderDetetDustLevel.Dispose(); sliderDetetDustLevel = null; }
            if (view_enchancment != null) { view_enchancment.Dispose(); view_enchancment = null; }
            if (view_organizer != null) { view_organizer.Dispose(); view_organizer = null; }
            if (view_scanAppSettings != null) { view_scanAppSettings.Dispose(); view_scanAppSettings = null; }
            if (view_Settings != null) { view_Settings.Dispose(); view_Settings = null; }
            if (viewAbbyyFineReader != null) { viewAbbyyFineReader.Dispose(); viewAbbyyFineReader = null; }
            if (viewAdditionalDocumentScanning != null) { viewAdditionalDocumentScanning.Dispose(); viewAdditionalDocumentScanning = null; }
            if (viewAdditionalFineReader != null) { viewAdditionalFineReader.Dispose(); viewAdditionalFineReader = null; }
            if (viewApplyEnhancements != null) { viewApplyEnhancements.Dispose(); viewApplyEnhancements = null; }
            if (viewButtonsChooseFolder != null) { viewButtonsChooseFolder.Dispose(); viewButtonsChooseFolder = null; }
            if (viewDocumentCapture != null) { viewDocumentCapture.Dispose(); viewDocumentCapture = null; }
            if (viewDocumentCapturePro != null) { viewDocumentCapturePro.Dispose(); viewDocumentCapturePro = null; }
            if (viewFastFoto != null) { viewFastFoto.Dispose(); viewFastFoto = null; }
            if (viewFolderName != null) { viewFolderName.Dispose(); viewFolderName = null; }
            if (viewGDCheckboxes != null) { viewGDCheckboxes.Dispose(); viewGDCheckboxes = null; }
            if (viewGDNoCheckboxes != null) { viewGDNoCheckboxes.Dispose(); viewGDNoCheckboxes = null; }
            if (viewGoogleDriveSettings != null) { viewGoogleDriveSettings.Dispose(); viewGoogleDriveSettings = null; }
            if (viewLeftsideTab != null) { viewLeftsideTab.Dispose(); viewLeftsideTab = null; }
            if (viewOrganizerCenter != null) { viewOrganizerCenter.Dispose(); viewOrganizerCenter = null; }
            if (viewRadiobuttonsSavePhotosTo != null) { viewRadiobuttonsSavePhotosTo.Dispose(); viewRadiobuttonsSavePhotosTo = null; }
            if (viewReceiptOrganizer != null) { viewReceiptOrganizer.Dispose(); viewReceiptOrganizer = null; }
            if (viewScan != null) { viewScan.Dispose(); viewScan = null; }
            if (viewTabScanBottom != null) { viewTabScanBottom.Dispose(); viewTabScanBottom = null; }
            if (viewTabScanDocumentCapture != null) { viewTabScanDocumentCapture.Dispose(); viewTabScanDocumentCapture = null; }
            if (viewTabScanMivolixScan != null) { viewTabScanMivolixScan.Dispose(); viewTabScanMivolixScan = null; }
            if (viewTabScanFastFoto != null) { viewTabScanFastFoto.Dispose(); viewTabScanFastFoto = null; }
            if (viewTabScanReceiptOrganizer != null) { viewTabScanReceiptOrganizer.Dispose(); viewTabScanReceiptOrganizer = null; }
            if (viewTabScanTop != null) { viewTabScanTop.Dispose(); viewTabScanTop = null; }
            if (viewTextFieldFileNamePrefix != null) { viewTextFieldFileNamePrefix.Dispose(); viewTextFieldFileNamePrefix = null; }
            if (viewUpload != null) { viewUpload.Dispose(); viewUpload = null; }
            if (viewUploadCommonSettings != null) { viewUploadCommonSettings.Dispose(); viewUploadCommonSettings = null; }
            if (viewWarningChangeNotApplied != null) { viewWarningChangeNotApplied.Dispose(); viewWarningChangeNotApplied = null; }
            if (buttonNormal != null) { buttonNormal.Dispose(); buttonNormal = null; }
            if (buttonPolaroid != null) { buttonPolaroid.Dispose(); buttonPolaroid = null; }
            if (buttonPanorama != null) { buttonPanorama.Dispose(); buttonPanorama = null; }
        }
    }
}
