using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FastFoto.Tests
{
	/// <summary>
	/// Dropbox through the built app: the client stand-in is installed at the path the program
	/// looks in (or not) for the run, and the account is linked by the app's HOME/.dropbox/info.json.
	/// </summary>
	public class DropboxTests
	{
		/// <summary>
		/// An absolute host path, so runs change the machine's /Applications folder; WithPrograms
		/// puts it back afterwards.
		/// </summary>
		internal const string client = "/Applications/Dropbox.app";
		/// <summary>
		/// Left without its closing brace, so callers can append fields and then end it with "}".
		/// </summary>
		const string configured = "{\"is_configuration_completed\": true, \"path_to_save_photo\": \"PHOTOS\", \"should_scan_photo_back\": true, " +
			"\"is_dropbox_configured\": true, \"should_dropbox_synchronize_original\": false, \"should_dropbox_synchronize_backsides\": true";

		internal static string Run(App app, bool installed, bool linked, params string[] commands)
		{
			string dropbox = Path.Combine(app.home, "Dropbox");
			if (linked)
			{
				Directory.CreateDirectory(Path.Combine(app.home, ".dropbox"));
				// The linked account's folder is HOME/Dropbox, the folder Copied reads.
				File.WriteAllText(Path.Combine(app.home, ".dropbox", "info.json"), "{\"personal\": {\"path\": \"" + dropbox + "\"}}");
			}
			// The client goes into the present list when installed and into the absent list
			// otherwise, so each run sees exactly the chosen state.
			return WithPrograms(installed ? new[] { client } : new string[0], installed ? new string[0] : new[] { client }, () => app.Run(commands));
		}

		/// <summary>
		/// Installs for one run the host programs that are missing (the Dropbox client stand-in, or
		/// an empty .app folder), moves aside those that must be absent, and puts all back after.
		/// </summary>
		internal static string WithPrograms(string[] present, string[] absent, Func<string> run)
		{
			// Only paths that did not exist are created, so only these are removed again and an
			// existing install is left alone.
			var made = present.Where(p => !File.Exists(p) && !Directory.Exists(p)).ToArray();
			// Only paths that exist are moved aside, to "<path>.off".
			var moved = absent.Where(p => File.Exists(p) || Directory.Exists(p)).ToArray();
			foreach (var path in made)
				if (path == client)
				{
					// The parent folder may not exist yet.
					Directory.CreateDirectory(Path.GetDirectoryName(client));
					File.Copy(Path.Combine(App.root, "stubs", "Dropbox", "Dropbox.app"), client);
				}
				else
					Directory.CreateDirectory(path);
			foreach (var path in moved)
				Move(path, path + ".off");
			try
			{
				return run();
			}
			finally
			{
				// Runs even when the run throws. The client is deleted as a file and any other
				// path as a whole folder tree.
				foreach (var path in made)
					if (path == client)
						File.Delete(path);
					else
						Directory.Delete(path, true);
				foreach (var path in moved)
					Move(path + ".off", path);
			}
		}

		/// <summary>
		/// Handles both files and folders, since an .app may be either.
		/// </summary>
		static void Move(string from, string to)
		{
			if (File.Exists(from))
				File.Move(from, to);
			else
				Directory.Move(from, to);
		}

		static string[] Copied(App app)
		{
			var dropbox = Path.Combine(app.home, "Dropbox");
			// Paths come back relative to the Dropbox folder and sorted, with no leading
			// separator. For example, "<home>/Dropbox/photos/Beach/a.jpg" becomes
			// "photos/Beach/a.jpg". With no folder the result is empty.
			return Directory.Exists(dropbox) ? Directory.GetFiles(dropbox, "*", SearchOption.AllDirectories)
				.Select(f => f.Substring(dropbox.Length + 1)).OrderBy(f => f).ToArray() : new string[0];
		}

		static App WithPhotos(string config, params string[] names)
		{
			var app = new App(config);
			Directory.CreateDirectory(Path.Combine(app.photos, "Beach"));
			foreach (var name in names)
				File.WriteAllText(Path.Combine(app.photos, "Beach", name), name);
			return app;
		}

		[Fact]
		public void SetupSavesTheChoicesAndCopiesThePhotosAlreadyScanned()
		{
			var app = WithPhotos(App.completed, "Beach_0001.jpg", "Beach_0001_a.jpg", "Beach_0001_b.jpg");
			var output = Run(app, true, true, "wait window_main", "press window_main OnClickDropbox:", "wait dropbox_what_foto_copy",
				"set window_dropbox checkBoxOriginal on", "press window_dropbox OnClickCheckbox: checkBoxOriginal",
				"press window_dropbox OnClickOk:", "wait dropbox_is_setup", "press window_dropbox OnClickOk:",
				"wait dropbox_copy_foto", "show window_dropbox", "press window_dropbox OnClickYes:",
				"wait cloud_service_sync_done", "press window_dropbox OnClickOkButton:", "wait !window_dropbox", "show window_main");
			Assert.Contains("labelNoticed = NSTextField text \"Your photo folder contains 3 photos.\"", output);
			Assert.Contains("wait: gone: window_dropbox", output);
			Assert.Contains("labelDropboxStatus = NSTextField text \"Set up and ready\"", output);
			// Beach_0001_b.jpg must not be copied.
			Assert.Equal(new[] { "photos/Beach/Beach_0001.jpg", "photos/Beach/Beach_0001_a.jpg" }, Copied(app));
			var config = File.ReadAllText(Path.Combine(app.home, "Mivolix", "FastFoto", "config.json"));
			Assert.Contains("\"should_dropbox_synchronize_original\": true", config);
			Assert.Contains("\"is_dropbox_configured\": true", config);
		}

		[Fact]
		public void TransferShowsProgressAndCancelStopsTheCopying()
		{
			var names = Enumerable.Range(1, 20).Select(n => $"Beach_{n:0000}.jpg").ToArray();
			var app = WithPhotos(configured + ", \"should_import_automatically_dropbox\": false}", names);
			// The call takes a bracketed list separated by ", ".
			var list = "[" + string.Join(", ", names.Select(n => Path.Combine(app.photos, "Beach", n))) + "]";
			var output = Run(app, true, true, "wait window_main", "call FastFotoService transferPhotosToDropbox: " + list,
				"wait dropbox_copy_foto", "press window_dropbox OnClickCancel:", "show window_dropbox", "wait !window_dropbox");
			Assert.DoesNotContain("[alert]", output);
			Assert.Contains("labelProgress = NSTextField text \"0/20\"", output);
			Assert.Contains("buttonCancel = NSButton title \"Cancelling...\" state Off [disabled]", output);
			Assert.DoesNotContain("cloud_service_sync_done", output);
			// Cancel must stop the copying before all 20 photos arrive.
			Assert.True(Copied(app).Length < names.Length);
		}

		[Fact]
		public void ScansAndSyncCallsCopyTheAllowedKindsAndNumberClashes()
		{
			var app = new App(configured + "}", "1.jpg", "1_b.jpg");
			var beach = Path.Combine(app.photos, "Beach");
			var output = Run(app, true, true, "wait window_main", "press window_main OnClickScan:", "wait scan_name_file",
				"set window_scan textFieldSubject Beach", "press window_scan OnClickBeginScanning:", "wait scan_repeat",
				"press window_scan OnDoneScanClick:", "wait !window_scan", "sleep 2",
				$"call FastFotoService syncDropboxAutomatic: [{beach}/Beach_0001.jpg, {beach}/Beach_0001_a.jpg]", "sleep 2",
				"notification 1", "sleep 1");
			Assert.Contains("[notification] 1: FastFoto: 2 photos were copied to your Dropbox folder.", output);
			Assert.Contains("[open] -a finder " + Path.Combine(app.home, "Dropbox", "photos", "Beach"), output);
			// Originals are off in this config, so Beach_0001.jpg is not copied. A second
			// Beach_0001_a.jpg gets "(1)" before its extension rather than overwriting the first.
			Assert.Equal(new[] { "photos/Beach/Beach_0001_a(1).jpg", "photos/Beach/Beach_0001_a.jpg", "photos/Beach/Beach_0001_b.jpg" }, Copied(app));
		}

		[Fact]
		public void ClientStateDecidesSetupAndResetsTheConfiguration()
		{
			var app = new App(configured + "}");
			var output = Run(app, false, true, "wait window_main", "call FastFotoService isDropboxConfigured",
				"call FastFotoService startDropboxConfig: " + app.photos, "wait dropbox_cant_detect",
				"press window_dropbox OnClickGotoDropbox:", "wait !window_dropbox");
			Assert.Contains("isDropboxConfigured returned False", output);
			Assert.Contains("[open] https://www.dropbox.com/install", output);

			app = new App(configured + "}");
			output = Run(app, true, false, "wait window_main", "call FastFotoService isDropboxConfigured",
				"press window_main OnClickDropbox:", "sleep 1");
			Assert.Contains("isDropboxConfigured returned False", output);
			Assert.Contains("[dropbox] client started", output);
			Assert.DoesNotContain("window_dropbox", output);
		}

		[Fact]
		public void DisableDialogCancelKeepsAndDisableUnlinksAndSetupAgainKeepsTheSavedKindsAndTakesTheModeChosen()
		{
			var app = new App(configured + "}");
			var output = Run(app, true, true, "wait window_main", "call FastFotoService disableDropbox",
				"wait window_disable_cloud_service", "press window_disable_cloud_service OnClickCancel:",
				"call FastFotoService isDropboxConfigured", "call FastFotoService disableDropbox",
				"wait window_disable_cloud_service", "press window_disable_cloud_service OnClickDisable:",
				"call FastFotoService isDropboxConfigured", "call FastFotoService startDropboxConfig: " + app.photos,
				"wait dropbox_what_foto_copy", "show window_dropbox", "set window_dropbox selectPhotosButton on",
				"press window_dropbox OnClickSelectPhotosButton: selectPhotosButton", "press window_dropbox OnClickOk:", "wait dropbox_is_setup");
			var first = output.IndexOf("isDropboxConfigured returned");
			// The first result, read within 40 characters, is True, so Cancel kept the link.
			// Searching from first + 10 skips that one and finds the False given after Disable.
			Assert.Contains("isDropboxConfigured returned True", output.Substring(first, 40));
			Assert.Contains("isDropboxConfigured returned False", output.Substring(first + 10));
			Assert.Contains("checkBoxBacksides = NSButton title \"Backs of photos\" state On", output);
			var config = File.ReadAllText(Path.Combine(app.home, "Mivolix", "FastFoto", "config.json"));
			Assert.Contains("\"should_dropbox_synchronize_backsides\": true", config);
			Assert.Contains("\"should_import_automatically_dropbox\": false", config);
		}
	}
}
