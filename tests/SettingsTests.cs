using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FastFotoCore.Config;
using Xunit;

namespace FastFoto.Tests
{
	/// <summary>
	/// The settings window (window_settings), tab by tab, through the built app and its console.
	/// </summary>
	public class SettingsTests
	{
		/// <summary>
		/// Console command that opens window_settings from the main window.
		/// </summary>
		const string open = "press window_main OnClickSettings:";

		static string Config(App app) => File.ReadAllText(Path.Combine(app.home, "Mivolix", "FastFoto", "config.json"));

		/// <summary>
		/// Output from the first occurrence of marker on. An absent marker makes IndexOf return -1,
		/// and Substring then throws.
		/// </summary>
		static string After(string output, string marker) => output.Substring(output.IndexOf(marker, StringComparison.Ordinal));

		[Fact]
		public void OrganizationChoicesApplyToTheNextScan()
		{
			var app = new App(App.completed, "1.jpg");
			var folder = Path.Combine(app.home, "chosen");
			Directory.CreateDirectory(folder);
			var output = DropboxTests.WithPrograms(new[] { "/Applications/Photos.app", "/Applications/Preview.app" }, new string[0], () => app.Run(
				"wait window_main", open, "wait window_settings",
				"set window_settings radiobuttonsSavePhotosTo 1", "press window_settings OnClickRadiobuttonsSaveTo: radiobuttonsSavePhotosTo",
				"wait window_cancel", "show window_cancel", "press window_cancel onClickCancel:", "set window_settings menuPhotoViewers Preview",
				"set window_settings checkboxShowViewNameFile off", "press window_settings OnClickShowViewNameFile: checkboxShowViewNameFile",
				"press window_settings OnSelectFolderClick:", "wait panel", "choose /proc", "wait alert", "answer 1", "wait panel", "choose " + folder,
				"set window_settings field_prefix Bad/Name", "show window_settings",
				"set window_settings fileFormatSettings 1", "press window_settings OnClickFileFormatSettings: fileFormatSettings",
				"press window_settings OnOkButtonClick:", "wait !window_settings",
				"press window_main OnClickScan:", "wait scan_repeat", "press window_scan OnDoneScanClick:", "wait !window_scan"));
			// Save option 1 brings up the Photos warning in window_cancel, and
			// should_save_photos_to_apple_photos stays false afterwards.
			Assert.Contains("The Photos app has not been set up yet.", output);
			// /proc is refused with this alert, and the second panel picks the folder the scan
			// lands in.
			Assert.Contains("FastFoto cannot save photos in this folder.", output);
			// The "/" is dropped from the typed prefix. The scanned file takes that prefix, 0001,
			// and .tif from fileFormatSettings 1.
			Assert.Contains("field_prefix = NSTextField text \"BadName\"", output);
			Assert.Contains("label_preview = NSTextField text \"Preview: BadName_0001_a.jpg\" [hidden]", output);
			// With checkboxShowViewNameFile off, the scan skips the name-file view.
			Assert.DoesNotContain("ViewScanNameFileController", output);
			// The viewer picked in menuPhotoViewers opens the save folder after the scan.
			Assert.Contains("[open] -b com.apple.Preview " + folder, output);
			Assert.True(File.Exists(Path.Combine(folder, "BadName_0001_a.tif")));
			Assert.Contains("\"should_save_photos_to_apple_photos\": false", Config(app));
		}

		[Fact]
		public void EnhancementAndScanSettingsAreNegotiatedWithTheScanner()
		{
			var app = new App(App.completed, "1.jpg");
			using (var back = new Bitmap(60, 40))
			{
				using (var graphics = Graphics.FromImage(back))
					graphics.Clear(Color.White);
				back.Save(Path.Combine(app.feeder, "1_b.jpg"), ImageFormat.Jpeg);
			}
			var output = app.Run("wait window_main", open, "wait window_settings", "press window_settings OnClickEnhancement:",
				"set window_settings buttonAutoEnchance off", "press window_settings OnAutoEnchancClick: buttonAutoEnchance",
				"set window_settings enchancToSettings 0", "press window_settings OnApplyEnchanToClick: enchancToSettings",
				"set window_settings buttonRemoveRedEye on", "press window_settings OnShouldRemoveRedEye: buttonRemoveRedEye",
				"show window_settings", "press window_settings OnClickScanSetting:",
				"set window_settings qualitySettings 1", "press window_settings OnQualityRadioButtonClick: qualitySettings",
				"set window_settings sliderBacksidesSensitivity 3",
				"set window_settings buttonReduceStreaks on", "press window_settings OnClickReduceStreaks: buttonReduceStreaks",
				"set window_settings buttonAutoAdjustBrightnessOfEdge off", "press window_settings OnClickAutoAdjustBrightness: buttonAutoAdjustBrightnessOfEdge",
				"press window_settings OnClickButtonPanorama:", "press window_settings OnClickButtonPolaroid:",
				"press window_settings OnClickFirmwareUpdater:", "wait window_download_firmware_updater",
				"press window_download_firmware_updater buttonNext:", "wait !window_download_firmware_updater",
				"press window_settings OnOkButtonClick:", "wait !window_settings", "press window_main OnClickScan:",
				"wait scan_name_file", "press window_scan OnClickBeginScanning:", "wait scan_repeat", "press window_scan OnDoneScanClick:", "wait !window_scan");
			// Turning red-eye removal on switches the sample to the red-eye example image.
			Assert.Contains("imageEnhanced = NSImageView image photo_example_redeyes", output);
			Assert.Contains("[open] https://downloads.vendor.example/drivers/firmware-updater.dmg", output);
			var config = Config(app);
			// enchancToSettings 0 stores apply_enchancements_to_original false, and slider 3
			// stores "All". The edge-brightness box maps to is_UnevennessCorrection. Pressing
			// Polaroid after Panorama leaves only Polaroid on.
			foreach (var setting in new[] { "\"apply_enchancements_to_original\": false", "\"should_scan_high_resolution\": true",
				"\"blank_page_removal_sensitivity\": \"All\"", "\"should_reduce_white_streaks\": true", "\"is_UnevennessCorrection\": false",
				"\"is_polaroid_photo\": true", "\"is_panorama_photo\": false" })
				Assert.Contains(setting, config);
			using (var front = Image.FromFile(Path.Combine(app.photos, "FastFoto_0001.jpg")))
				Assert.Equal(new Size(120, 80), front.Size);
			Assert.True(File.Exists(Path.Combine(app.photos, "FastFoto_0001_b.jpg")));

			// In a second run with back scanning off, numbering goes on at 0002 and no _b file is
			// written.
			app.Run("wait window_main", open, "wait window_settings", "press window_settings OnClickScanSetting:",
				"set window_settings buttonScanBackFoto off", "press window_settings OnScanBackFotoClick: buttonScanBackFoto",
				"press window_settings OnOkButtonClick:", "wait !window_settings", "press window_main OnClickScan:",
				"wait scan_name_file", "press window_scan OnClickBeginScanning:", "wait scan_repeat", "press window_scan OnDoneScanClick:", "wait !window_scan");
			Assert.True(File.Exists(Path.Combine(app.photos, "FastFoto_0002.jpg")));
			Assert.False(File.Exists(Path.Combine(app.photos, "FastFoto_0002_b.jpg")));
		}

		[Fact]
		public void CloudPanelsSaveReturnAndDisable()
		{
			var app = new App("{\"is_configuration_completed\": true, \"path_to_save_photo\": \"PHOTOS\", \"is_dropbox_configured\": true, " +
				"\"should_dropbox_synchronize_original\": false, \"is_google_drive_configured\": true, \"google_drive_access_token\": \"token\"}");
			var output = DropboxTests.Run(app, true, true, "wait window_main", open, "wait window_settings", "press window_settings OnClickEnhancement:",
				"set window_settings buttonRemoveRedEye on", "press window_settings OnShouldRemoveRedEye: buttonRemoveRedEye",
				"press window_settings OnClickSendUpload:", "press window_settings OnClickSettingsDropbox:",
				"set window_settings checkboxEnhancedPhotosGoogleDrive off", "press window_settings OnClickGoogleDriveUploadEnhanced: checkboxEnhancedPhotosGoogleDrive",
				"show window_settings", "press window_settings OnClickReturnToUploadPhotos:", "call FastFotoService dropBoxSetting",
				"press window_settings OnClickSettingsDropbox:",
				"set window_settings checkboxOriginalPhotosGoogleDrive on", "press window_settings OnClickGoogleDriveUploadOriginal: checkboxOriginalPhotosGoogleDrive",
				"press window_settings OnOkButtonClick:", "press window_settings OnClickSettingsGoogleDrive:", "show window_settings",
				"press window_settings OnClickDisableGoogleDrive:", "wait window_disable_cloud_service", "press window_disable_cloud_service OnClickCancel:",
				"wait !window_disable_cloud_service", "call FastFotoService isGoogleDriveConfigured",
				"press window_settings OnClickDisableGoogleDrive:", "wait window_disable_cloud_service", "press window_disable_cloud_service OnClickDisable:",
				"wait !window_disable_cloud_service", "call FastFotoService isGoogleDriveConfigured",
				"press window_settings OnCancelButtonClick:", "wait !window_settings", "call FastFotoService dropBoxSetting",
				open, "wait window_settings", "press window_settings OnClickSettingsDropbox:", "close window_settings", "wait !window_settings",
				open, "wait window_settings", "show window_settings");
			// Shown with the Dropbox panel open, OK reads "Save Settings" and is disabled.
			Assert.Contains("buttonOk = NSButton title \"Save Settings\" state Off [disabled]", output);
			// Returning from the panel saves nothing yet, so shouldSyncOriginal is still 0 as in
			// the starting config.
			Assert.Contains("dropBoxSetting returned {shouldSyncAutomatically = 1, shouldSyncEnhanced = 1, shouldSyncBacksides = 0, shouldSyncOriginal = 0}", output);
			Assert.Contains("labelTitleGoogleDriveSettings = NSTextField text \"Google Drive Settings\"", output);
			// Checked from the first True on: the cancelled disable kept Google Drive, and the
			// confirmed one removed it.
			var gone = After(output, "isGoogleDriveConfigured returned True");
			Assert.Contains("isGoogleDriveConfigured returned False", gone);
			// After OK on the Dropbox panel, the original-photos choice is stored as 1.
			Assert.Contains("dropBoxSetting returned {shouldSyncAutomatically = 1, shouldSyncEnhanced = 1, shouldSyncBacksides = 0, shouldSyncOriginal = 1}", gone);
			// OnCancelButtonClick drops the red-eye change.
			Assert.Contains("\"should_remove_red_eyes\": false", Config(app));
			// Closed with a panel open, the window opens again on the same tab without the panel.
			var reopened = output.Substring(output.LastIndexOf("> show window_settings", StringComparison.Ordinal));
			// The "\n" rules out a " [disabled]" suffix, so both buttons are back to their plain
			// state.
			Assert.Contains("buttonOk = NSButton title \"OK\" state Off\n", reopened);
			Assert.Contains("buttonCancel = NSButton title \"Cancel\" state Off\n", reopened);
		}

		[Fact]
		public void ScanButtonBindingAndLeavingWithChanges()
		{
			var app = new App(App.completed);
			// The push-button event arrives while settings hold unsaved changes. Yes saves them
			// and the scan opens.
			var output = app.Run("wait window_main", open, "wait window_settings", "press window_settings OnClickScanSoftware:",
				"press window_settings OnClickDocumentScanning:", "show window_settings",
				"press window_settings OnClickPhotoScanning:", "show window_settings", "press window_settings OnClickReceiptScanning:",
				"press window_settings OnClickChooseAndDownload:", "wait window_download_software_updater",
				"press window_download_software_updater buttonNext:", "wait !window_download_software_updater",
				"press window_settings OnClickEnhancement:", "set window_settings buttonRemoveRedEye on",
				"press window_settings OnShouldRemoveRedEye: buttonRemoveRedEye", "close window_settings", "wait window_cancel",
				"show window_cancel", "press window_cancel onClickCancel:", "wait !window_settings", open, "wait window_settings", "press window_settings OnClickEnhancement:", "set window_settings buttonRestoreColor on",
				"press window_settings OnRestoreClick: buttonRestoreColor",
				"event 1179017584 1400130146 1247957859=\"MIVOLIX FF-640\" 1247953524=1", "wait window_cancel",
				"press window_cancel onClickYes:", "wait scan_name_file");
			// Each scan-software option shows On once pressed.
			Assert.Contains("buttonDocumentScanning = NSButton title \" Document Scanning\" state On", output);
			Assert.Contains("buttonPhotoScanning = NSButton title \" Photo Scanning\" state On", After(output, "OnClickPhotoScanning:"));
			Assert.Contains("[open] https://support.vendor.example/software-updater", output);
			Assert.Contains("labelQuestion = NSTextField text \"You have changed your settings. Do you want to save them?\"", output);
			Assert.Contains("wait: shown: scan_name_file", output);
			var config = Config(app);
			// The first session's red-eye change was left through Cancel in the close question, so
			// it stays false. Yes saved the restore-color change.
			Assert.Contains("\"should_remove_red_eyes\": false", config);
			Assert.Contains("\"should_restore_faded_color\": true", config);
			// Scan pressed with unsaved changes, and the question closed without an answer: the settings stay, no scan starts.
			output = app.Run("wait window_main", open, "wait window_settings", "press window_settings OnClickScanSoftware:", "show window_settings",
				"press window_settings OnClickEnhancement:", "set window_settings buttonRemoveRedEye on",
				"press window_settings OnShouldRemoveRedEye: buttonRemoveRedEye", "press window_main OnClickScan:", "wait window_cancel",
				"close window_cancel", "sleep 1", "windows");
			// The receipt choice from the first run is still selected.
			Assert.Contains("buttonReceiptScanning = NSButton title \" Receipt Scanning\" state On", output);
			Assert.DoesNotContain("window_scan", After(output, "close window_cancel"));
			Assert.Contains("window_settings", After(output, "> windows"));
		}

		[Fact]
		public void PrefixIsCutToFortyCharactersBeforeSeparatorsAreRemoved()
		{
			TestHome.Init();
			// 38 a's plus "/bc" is 41 characters. Cutting to 40 first leaves "...a/b", and
			// dropping "/" then gives 39 characters ending in "b". Removing the separator first
			// would keep "bc".
			ConfigManager.defaultPhotoPrefixName = new string('a', 38) + "/bc";
			Assert.Equal(new string('a', 38) + "b", ConfigManager.defaultPhotoPrefixName);
		}
	}
}
