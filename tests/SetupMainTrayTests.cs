using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FastFoto.Tests
{
	public class SetupWizardTests
	{
		static string Config(App app) => File.ReadAllText(Path.Combine(app.home, "Mivolix", "FastFoto", "config.json"));

		[Fact]
		public void WizardGoesFromDetectionToTheMainWindowAndARelaunchStartsThere()
		{
			// With no config, the setup wizard opens.
			var app = new App();
			var chosen = Path.Combine(app.home, "chosen");
			Directory.CreateDirectory(chosen);
			// "Ho:me" loses its colon and is stored as photo_prefix_name "Home".
			var output = app.Run("wait folder_choice 10", "press window_setup OnClickChooseFolder:", "wait panel", "choose " + chosen,
				"set window_setup textFieldFilePrefix Ho:me", "show window_setup", "press window_setup OnClickContinue:",
				"wait setup_enhancement_settings", "set window_setup checkBoxRedEyes on", "press window_setup OnClickRedEyes: checkBoxRedEyes",
				"press window_setup OnClickToOriginal: radioButtonToOriginal", "press window_setup OnClickSettings:", "wait window_settings",
				"press window_setup OnClickOk:", "wait congratulations", "windows", "press window_setup OnClickOk:", "wait window_main");
			Assert.Contains("textFieldFolderPath = NSTextField text \"" + chosen + "\"", output);
			Assert.Contains("labelPreview = NSTextField text \"Preview: Home_0001_a.jpg\" [hidden]", output);
			// Finishing the wizard adds the status item.
			Assert.Contains("[window] shown: \"status-item\" status-item", output);
			Assert.Contains("wait: shown: window_main", output);
			var config = Config(app);
			foreach (var pair in new[] { "\"is_configuration_completed\": true", "\"photo_prefix_name\": \"Home\"", "\"should_remove_red_eyes\": true", "\"apply_enchancements_to_original\": true" })
				Assert.Contains(pair, config);
			// A relaunch on the saved config opens window_main with no wizard and no alert.
			var relaunch = app.Run("wait window_main", "windows");
			Assert.DoesNotContain("window_setup", relaunch);
			Assert.DoesNotContain("[alert]", relaunch);
			Assert.Contains("WindowMainController window_main", relaunch);
		}

		[Fact]
		public void BackReturnsToTheFolderChoiceAndClosingAsksThenResetsAndQuits()
		{
			var app = new App();
			var output = app.Run("wait folder_choice 10", "press window_setup OnClickContinue:", "wait setup_enhancement_settings",
				"press window_setup OnClickCancel:", "wait folder_choice", "close window_setup", "wait window_cancel",
				"press window_cancel onClickCancel:", "windows", "close window_setup", "wait window_cancel", "press window_cancel onClickYes:");
			// Cancel in the close question keeps the wizard on the folder choice.
			Assert.Contains("window_setup showing ViewSetupFolderChoiceController", output.Substring(output.IndexOf("onClickCancel:")));
			Assert.Contains("[app] terminated", output);
			// Yes resets the config to an empty object and quits.
			Assert.Equal("{}", Config(app));
		}

		[Fact]
		public void ClosingTheWizardAfterCongratulationsOpensTheMainWindow()
		{
			var output = new App().Run("wait folder_choice 10", "press window_setup OnClickContinue:", "wait setup_enhancement_settings",
				"press window_setup OnClickOk:", "wait congratulations", "close window_setup", "wait window_main");
			Assert.Contains("wait: shown: window_main", output);
			// After congratulations, closing asks nothing and opens window_main.
			Assert.DoesNotContain("window_cancel", output);
		}
	}

	public class PushButtonLaunchTests
	{
		[Fact]
		public void LaunchByTheButtonStartsAScanAndOtherModelsDoNotCount()
		{
			// A push-button event from the MIVOLIX FF-640 opens window_scan on the name-file view
			// without the main window. The OTHER FF-9 event opens nothing.
			var output = new App(App.completed).Run("event FFap StJb JbSc=\"MIVOLIX FF-640\" JbBt=1", "wait scan_name_file", "windows",
				"close window_scan", "wait !window_scan", "event FFap StJb JbSc=\"OTHER FF-9\" JbBt=1", "sleep 1", "windows");
			Assert.Contains("window_scan showing ViewScanNameFileController", output);
			Assert.DoesNotContain("window_main", output);
			Assert.DoesNotContain("window_scan", output.Substring(output.LastIndexOf("> windows")));
		}
	}

	/// <summary>The companion programs' .app folders under /Applications, made and removed by the tests.</summary>
	public static class CompanionApps
	{
		/// <summary>
		/// The delete is recursive, and removing an absent folder does nothing.
		/// </summary>
		public static void Set(string app, bool isInstalled)
		{
			var path = Path.Combine("/Applications/Mivolix Software", app);
			if (isInstalled)
				Directory.CreateDirectory(path);
			else if (Directory.Exists(path))
				Directory.Delete(path, true);
		}
	}

	/// <summary>Tests that install or remove companion programs run one after another, and remove them after.</summary>
	public class CompanionProgramTests : IDisposable
	{
		/// <summary>
		/// xUnit disposes the instance after each test, so every test starts with neither program
		/// installed.
		/// </summary>
		public void Dispose()
		{
			CompanionApps.Set("Document Capture.app", false);
			CompanionApps.Set("Mivolix Scan 2.app", false);
		}

		/// <summary>
		/// Invariant culture keeps the date text independent of the machine's locale.
		/// </summary>
		static string DaysAgo(int days) => DateTime.Now.AddDays(-days).ToString(CultureInfo.InvariantCulture);

		[Fact]
		public void MainWindowShowsInstalledProgramsAndItsButtonsBindThePushButton()
		{
			CompanionApps.Set("Mivolix Scan 2.app", true);
			CompanionApps.Set("Document Capture.app", false);
			var app = new App(App.completed);
			var output = app.Run("wait window_main", "sleep 1", "show window_main", "press window_main OnClickAdvancedScanning:", "wait alert",
				"answer 1", "show window_main", "press window_main OnClickHelp:", "press window_main OnClickChooseAndDownload:",
				"wait window_download_software_updater", "press window_download_software_updater buttonNext:", "sleep 1", "windows",
				"press window_main OnClickSettings:", "wait window_settings");
			// Only Mivolix Scan 2 is installed, so only its tab shows. Advanced Scanning binds the
			// button to MivolixScan.
			foreach (var line in new[] { "viewTabScanMivolixScan = NSView\n", "viewTabScanDocumentCapture = NSView [hidden]",
				"opens Mivolix Scan 2. | buttons: 1) OK", "buttonAdvancedScanning = NSButton title \" Advanced Scanning\" state On",
				"[open] https://files.support.vendor.example/", "[open] https://support.vendor.example/software-updater", "wait: shown: window_settings" })
				Assert.Contains(line, output);
			Assert.DoesNotContain("window_download_software_updater", output.Substring(output.LastIndexOf("> windows")));
			Assert.Contains("\"binded_push_button_program\": \"MivolixScan\"", File.ReadAllText(Path.Combine(app.home, "Mivolix", "FastFoto", "config.json")));
		}

		[Fact]
		public void TrayMenuTogglesListsInstalledProgramsAndBindsThePushButton()
		{
			CompanionApps.Set("Document Capture.app", true);
			CompanionApps.Set("Mivolix Scan 2.app", false);
			var output = new App(App.completed).Run("wait window_main", "sleep 1", "click status-item ImageView", "show popover",
				"press popover OnClickDocumentCapture:", "wait alert", "answer 1", "show popover", "show window_main",
				"click status-item ImageView", "windows");
			foreach (var line in new[] { "viewDocumentCapture = NSView\n", "viewScan = NSView [hidden]", "opens MIVOLIX Document Capture. | buttons: 1) OK",
				"buttonDocumentScanning = NSButton title \"  Document Scanning\" state On", "buttonDocumentScanning = NSButton title \" Document Scanning\" state On",
				"[window] hidden: \"popover\" popover" })
				Assert.Contains(line, output);
		}

		[Fact]
		public void PressLaunchesTheBoundProgramAndABindingToAnUninstalledOneIsCleared()
		{
			CompanionApps.Set("Document Capture.app", true);
			CompanionApps.Set("Mivolix Scan 2.app", false);
			var bound = new App("{\"is_configuration_completed\": true, \"binded_push_button_program\": \"MivolixDocumentCapturePro\"}");
			var output = bound.Run("wait window_main", "sleep 1", "event FFap StJb JbSc=\"MIVOLIX FF-640\" JbBt=1",
				"event FFap StJb JbSc=\"OTHER FF-9\" JbBt=1", "sleep 1");
			// Only the FF-640 event launches the bound program, exactly once, and neither event
			// opens window_scan.
			Assert.Single(Regex.Matches(output, @"\[open\] /Applications/Mivolix Software/Document Capture\.app").Cast<Match>());
			Assert.DoesNotContain("window_scan", output);
			var gone = new App("{\"is_configuration_completed\": true, \"binded_push_button_program\": \"MivolixScan\"}");
			// The bound program is not installed. Launch shows an alert, the binding becomes
			// "none", and the button then opens the scan window.
			output = gone.Run("wait window_main", "wait alert", "answer 1", "sleep 0.5", "event FFap StJb JbSc=\"MIVOLIX FF-640\" JbBt=1", "wait scan_name_file");
			Assert.Contains("\"binded_push_button_program\": \"none\"", File.ReadAllText(Path.Combine(gone.home, "Mivolix", "FastFoto", "config.json")));
			Assert.Contains("wait: shown: scan_name_file", output);
		}

		[Fact]
		public void CleanRollersAfter300PhotosOpensTheVideoAndDocumentCaptureIsOffered()
		{
			CompanionApps.Set("Document Capture.app", false);
			// 300 scanned photos and 15 days since install bring both notifications. "notification
			// 2" opens the video.
			var output = new App("{\"is_configuration_completed\": true, \"path_to_save_photo\": \"PHOTOS\", \"scanned_photos_count\": 300, \"installation_time\": \"" + DaysAgo(15) + "\"}")
				.Run("wait window_main", "sleep 11", "notifications", "notification 1", "notification 2");
			Assert.Contains("[notification] 1: FastFoto: Scan your documents with Document Capture", output);
			Assert.Contains("[notification] 2: FastFoto: It's time to clean the scanner's rollers", output);
			Assert.Contains("[open] https://vendor.example/support/ff640videolink", output);
		}

		/// <summary>
		/// With the 15-day case above as the contrast, each of these suppresses the offer:
		/// installed, only 13 days since install, or shown 69 days ago (under ten weeks).
		/// </summary>
		[Theory]
		[InlineData(true, 15, 0)]
		[InlineData(false, 13, 0)]
		[InlineData(false, 100, 69)]
		public void DocumentCaptureIsNotOfferedWhenInstalledTooEarlyOrShownWithinTenWeeks(bool isInstalled, int daysSinceInstall, int daysSinceShown)
		{
			CompanionApps.Set("Document Capture.app", isInstalled);
			// The last-shown time is stored under "last_time_" plus the notifier's full type name.
			var shown = daysSinceShown > 0 ? ", \"last_time_FastFotoCore.Notifications.Notifiers.NotifierDocumentCapture\": \"" + DaysAgo(daysSinceShown) + "\"" : "";
			var output = new App("{\"is_configuration_completed\": true, \"installation_time\": \"" + DaysAgo(daysSinceInstall) + "\"" + shown + "}")
				.Run("wait window_main", "notifications");
			Assert.DoesNotContain("[notification]", output);
		}
	}
}
