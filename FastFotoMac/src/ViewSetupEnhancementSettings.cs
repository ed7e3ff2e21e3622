/*
 * Setup step for choosing photo enhancements. Three checkboxes write the auto-enhance, red-eye and
 * faded-colour flags in ConfigManager. Two radio buttons choose whether enhancements apply to the
 * original or to a copy. A preview image whose name is built from the active flags shows the
 * effect. OnShow and the config-change event copy ConfigManager values back into the controls, and
 * clicks write ConfigManager first and then refresh the preview. The navigation buttons move
 * between setup views or open the full settings window.
 */
using System;
using FastFotoCore.Localization;
using FastFotoCore.Ui;
using AppKit;
using Foundation;
using FastFotoCore.Config;
namespace FastFotoMac
{
    public partial class ViewSetupEnhancementSettings : NSView
    {
        #region Constructors

        // Called when created from unmanaged code
        public ViewSetupEnhancementSettings(IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ViewSetupEnhancementSettings (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion

        #region Override Methods
        
        /// <summary>
        /// Subscribed here so the view tracks language and configuration changes made elsewhere,
        /// including in the settings window.
        /// </summary>
        public override void AwakeFromNib ()
        {
            LocalizationManager.eventLanguageChanged += UpdateLocalization;
            ConfigManager.eventOnConfigChanged += OnConfigChanged;
        }

        #endregion

        public void OnShow ()
        {
            UpdateLocalization();
            UpdateBlockEnhanced();
            UpdateButtonsState();
        }

        /// <summary>
        /// The event may arrive on any thread; the re-posted call finds itself on the main thread
        /// and takes the first branch.
        /// </summary>
        void OnConfigChanged ()
        {
            if (NSThread.Current.IsMainThread)
            {
                UpdateBlockEnhanced();
                UpdateButtonsState();
            }
            else
            {
                BeginInvokeOnMainThread(OnConfigChanged);
            }
        }

        #region Actions

        [Action ("OnClickCancel:")]
        void OnClickCancel (NSObject sender)
        {
            // Back also closes the settings window in case it was opened from this step.
            UiManager.instance.HideWindow("window_settings");
            UiManager.instance.ShowView("folder_choice", "window_setup");
        }
        
        [Action ("OnClickOk:")]
        void OnClickOk (NSObject sender)
        {
            UiManager.instance.HideWindow("window_settings");
            UiManager.instance.ShowView("congratulations", "window_setup");
        }
        
        [Action ("OnClickAutoEnhance:")]
        void OnClickAutoEnhance (NSObject sender)
        {
            // When the enhancement just enabled is the only one active, the target is reset to a
            // copy. For example, with everything off, ticking auto enhance forces copy mode, but
            // if red-eye removal was already on, the earlier choice is kept. Only the original
            // radio is switched off here.
            ConfigManager.isAutoEnhance = checkBoxAutoEnhance.State == NSCellStateValue.On;
            if (ConfigManager.isAutoEnhance && !ConfigManager.shouldRemoveRedEyes && !ConfigManager.shouldRestoreFadedColor)
            {
                ConfigManager.shouldApplyEnchancementsToOriginal = false;
                radioButtonToOriginal.State = NSCellStateValue.Off;
            }
            UpdateBlockEnhanced();
        }
        
        [Action ("OnClickRedEyes:")]
        void OnClickRedEyes (NSObject sender)
        {
            // Same rule as auto enhance, with red-eye removal as the newly enabled flag.
            ConfigManager.shouldRemoveRedEyes = checkBoxRedEyes.State == NSCellStateValue.On;
            if (ConfigManager.shouldRemoveRedEyes && !ConfigManager.isAutoEnhance && !ConfigManager.shouldRestoreFadedColor)
            {
                ConfigManager.shouldApplyEnchancementsToOriginal = false;
                radioButtonToOriginal.State = NSCellStateValue.Off;
            }
            UpdateBlockEnhanced();
        }
        
        [Action ("OnClickRestoreColors:")]
        void OnClickRestoreColors (NSObject sender)
        {
            // Same rule again, for faded-colour restoration.
            ConfigManager.shouldRestoreFadedColor = checkBoxRestoreColors.State == NSCellStateValue.On;
            if (ConfigManager.shouldRestoreFadedColor && !ConfigManager.isAutoEnhance && !ConfigManager.shouldRemoveRedEyes)
            {
                ConfigManager.shouldApplyEnchancementsToOriginal = false;
                radioButtonToOriginal.State = NSCellStateValue.Off;
            }
            UpdateBlockEnhanced();
        }
        
        [Action ("OnClickToCopy:")]
        void OnClickToCopy (NSObject sender)
        {
            // The two radio buttons are kept exclusive by hand: each click switches the other one
            // off and sets the single shared flag.
            ConfigManager.shouldApplyEnchancementsToOriginal = false;
            radioButtonToOriginal.State = NSCellStateValue.Off;
        }
        
        [Action ("OnClickToOriginal:")]
        void OnClickToOriginal (NSObject sender)
        {
            ConfigManager.shouldApplyEnchancementsToOriginal = true;
            radioButtonToCopy.State = NSCellStateValue.Off;
        }

        [Action ("OnClickSettings:")]
        void OnClickSettings (NSObject sender)
        {
            // Opens the settings window on its scan_settings page.
            UiManager.instance.ShowWindow("window_settings" ,"scan_settings");
        }

        #endregion

        #region Private Methods

        // Обновление значений кнопок
        void UpdateButtonsState ()
        {
            checkBoxAutoEnhance.State = GetState(ConfigManager.isAutoEnhance);
            checkBoxRedEyes.State = GetState(ConfigManager.shouldRemoveRedEyes);
            checkBoxRestoreColors.State = GetState(ConfigManager.shouldRestoreFadedColor);
            // Both radio states come from one flag, so exactly one ends up on.
            radioButtonToCopy.State = GetState(!ConfigManager.shouldApplyEnchancementsToOriginal);
            radioButtonToOriginal.State = GetState(ConfigManager.shouldApplyEnchancementsToOriginal);
        }

        // Обновить состояние блока с улучшением
        void UpdateBlockEnhanced ()
        {
            // Suffixes are appended in a fixed order, so auto enhance plus restoration gives
            // "photo_example_autoenhance_restoration" and no enhancement gives "photo_example",
            // eight names in all.
            var imageName = "photo_example";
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

            imagePhotoEnhanced.Image = NSImage.ImageNamed(imageName);
            var isEnhanced = ConfigManager.isAutoEnhance ||
                             ConfigManager.shouldRemoveRedEyes ||
                             ConfigManager.shouldRestoreFadedColor;
            // The original-or-copy choice and its labels are hidden whenever no enhancement is
            // active.
            radioButtonToCopy.Hidden = !isEnhanced;
            radioButtonToOriginal.Hidden = !isEnhanced;
            labelApplyToCopyHint.Hidden = !isEnhanced;
            labelApplyEnhancements.Hidden = !isEnhanced;
        }

        // Получение состояния чекбокса
        static NSCellStateValue GetState (bool isChecked)
        {
            return isChecked ? NSCellStateValue.On : NSCellStateValue.Off;
        }
        
        void UpdateLocalization ()
        {
            // Window can be null before the view is placed in a window.
            if (Window != null)
            {
                Window.Title = LocalizationManager.GetLocalizedString("header_window_setup");
            }
            labelOriginal.StringValue = LocalizationManager.GetLocalizedString("original");
            labelEnhanced.StringValue = LocalizationManager.GetLocalizedString("enhanced");
            labelAutoEnhancePhotos.StringValue = LocalizationManager.GetLocalizedString("automatically_enhance");
            labelApplyEnhancements.StringValue = LocalizationManager.GetLocalizedString("apply_these_enhancements");
            labelAutoEnhancePhotosNote.StringValue = LocalizationManager.GetLocalizedString("enhance_result_note");
            checkBoxAutoEnhance.Title = LocalizationManager.GetLocalizedString("auto_enhance");
            checkBoxRedEyes.Title = LocalizationManager.GetLocalizedString("remove_red_eyes");
            checkBoxRestoreColors.Title = LocalizationManager.GetLocalizedString("restore_faded_colors");
            radioButtonToOriginal.Title = LocalizationManager.GetLocalizedString("apply_to_original");
            radioButtonToCopy.Title = LocalizationManager.GetLocalizedString("apply_to_copy");
            labelApplyToCopyHint.StringValue = LocalizationManager.GetLocalizedString("apply_to_copy_hint");
            buttonOk.Title = LocalizationManager.GetLocalizedString("button_continue");
            buttonCancel.Title = LocalizationManager.GetLocalizedString("button_back");
            buttonSettings.Title = LocalizationManager.GetLocalizedString("button_all_settings");
            labelAdvancedUser.StringValue = LocalizationManager.GetLocalizedString("advanced_user");
            labelImagesSimulated.StringValue = LocalizationManager.GetLocalizedString("images_simulated");
        }

        #endregion
    }
}
