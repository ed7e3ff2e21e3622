using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FastFotoCore.ScanJob.MetaData;
using Xunit;

namespace FastFoto.Tests
{
	/// <summary>
	/// Runs the built app (out/FastFotoMac/FastFotoMac.exe) with a config of its own, feeds the
	/// stand-in console the given commands and returns what it printed.
	/// </summary>
	public class App
	{
		/// <summary>
		/// Three levels up from the test binary folder is taken as the repository root; the built
		/// app and stubs/macos are both found from there.
		/// </summary>
		public static readonly string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));

		/// <summary>
		/// Each App gets a folder of its own, so tests running in parallel never share a config, a
		/// feeder or saved photos.
		/// </summary>
		public readonly string home = Path.Combine(Path.GetTempPath(), "fastfoto-app-" + Guid.NewGuid().ToString("N"));
		public readonly string photos;
		public readonly string feeder;
		public string lang;

		public App(string config = "{}", params string[] feederPhotos)
		{
			photos = Path.Combine(home, "photos");
			feeder = Path.Combine(home, "feeder");
			// The app reads its config from XDG_CONFIG_HOME/Mivolix/FastFoto, and Run points
			// XDG_CONFIG_HOME at home.
			Directory.CreateDirectory(Path.Combine(home, "Mivolix", "FastFoto"));
			Directory.CreateDirectory(feeder);
			File.WriteAllText(Path.Combine(home, "Mivolix", "FastFoto", "config.json"),
				config.Replace("PHOTOS", photos.Replace("\\", "\\\\")));
			Feed(feederPhotos);
		}

		/// <summary>Loads the feeder with these photos only; none leaves it empty.</summary>
		public void Feed(params string[] feederPhotos)
		{
			// Old files are deleted first, so a later session sees only its own batch.
			foreach (var file in Directory.GetFiles(feeder))
				File.Delete(file);
			// Seeding with the count makes every run draw the same colours, while each file in a
			// batch still gets a colour of its own.
			var random = new Random(feederPhotos.Length);
			foreach (var name in feederPhotos)
				using (var bitmap = new Bitmap(60, 40))
				{
					using (var graphics = Graphics.FromImage(bitmap))
					{
						graphics.Clear(Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
						graphics.FillEllipse(Brushes.Yellow, 10, 5, 30, 20);
					}
					bitmap.Save(Path.Combine(feeder, name), ImageFormat.Jpeg);
				}
		}

		/// <summary>
		/// Types the commands one by one; an Action among them runs once the console is done with
		/// every command before it (the console echoes each command when it takes it up).
		/// </summary>
		public string Run(params object[] commands)
		{
			var start = new ProcessStartInfo("mono", Path.Combine(root, "out", "FastFotoMac", "FastFotoMac.exe")) {
				UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
			};
			start.StandardOutputEncoding = start.StandardErrorEncoding = Encoding.UTF8;
			if (lang != null)
				start.EnvironmentVariables["LANG"] = lang;
			start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
			start.EnvironmentVariables["FASTFOTO_FEEDER"] = feeder;
			start.EnvironmentVariables["HOME"] = home;
			// Programs in stubs/macos are found ahead of any system program of the same name.
			start.EnvironmentVariables["PATH"] = Path.Combine(root, "stubs", "macos") + ":" + Environment.GetEnvironmentVariable("PATH");
			using (var process = Process.Start(start))
			{
				// Stderr is drained in the background so a full error pipe cannot stall the app
				// while stdout is being read.
				var error = process.StandardError.ReadToEndAsync();
				var output = new StringBuilder();
				int echoed = 0;
				var reading = Task.Run(() =>
				{
					for (string line; (line = process.StandardOutput.ReadLine()) != null; )
						lock (output)
						{
							output.AppendLine(line);
							// Each "[console] > " line means one more typed command was taken up;
							// the wait below compares this count with typed.
							echoed += line.StartsWith("[console] > ") ? 1 : 0;
							Monitor.PulseAll(output);
						}
				});
				int typed = 0;
				// "quit" is always sent last so the app exits and WaitForExit can succeed.
				foreach (var command in commands.Concat(new[] { "quit" }))
				{
					// An Action types "sleep 0", so its own echo shows that every earlier command
					// has been taken up before the Action runs.
					process.StandardInput.WriteLine(command is Action ? "sleep 0" : command);
					typed++;
					if (command is Action)
					{
						lock (output)
							while (echoed < typed)
								Assert.True(Monitor.Wait(output, 120000), "the console stopped");
						((Action)command)();
					}
				}
				process.StandardInput.Close();
				Assert.True(process.WaitForExit(120000), "the app did not quit");
				// Waiting for the reader ensures every stdout line is in output before stderr is
				// appended.
				reading.Wait();
				return output + error.Result;
			}
		}

		public const string completed = "{\"is_configuration_completed\": true, \"path_to_save_photo\": \"PHOTOS\", \"should_scan_photo_back\": true}";
	}

	public class ScanTests
	{
		[Fact]
		public void BatchSavesNumberedPhotosWithMetadataAndOpensTheViewer()
		{
			// 2_b.jpg is the back of 2.jpg: the count stays at 3, and photo 0002 gets _b and _a_b
			// files beside 0002 and 0002_a.
			var app = new App(App.completed, "1.jpg", "2.jpg", "2_b.jpg", "3.jpg");
			var output = app.Run("wait window_main", "press window_main OnClickScan:", "wait scan_name_file",
				"set window_scan textFieldSubject Beach", "set window_scan comboBoxYears 1987", "sleep 0.5", "show window_scan",
				"press window_scan OnClickBeginScanning:", "wait scan_repeat", "show window_scan",
				"press window_scan OnDoneScanClick:", "wait !window_scan");
			Assert.Contains("label_foto_count = NSTextField text \"3 photos scanned\"", output);
			Assert.Contains("labelFilenamePreview = NSTextField text \"File name preview: 1987_Beach_0001_a.jpg\"", output);
			var folder = Path.Combine(app.photos, "1987_Beach");
			Assert.Contains("[open] -b com.apple.Finder " + folder, output);
			var names = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
			Assert.Equal(new[] { "1987_Beach_0001.jpg", "1987_Beach_0001_a.jpg", "1987_Beach_0002.jpg", "1987_Beach_0002_a.jpg",
				"1987_Beach_0002_a_b.jpg", "1987_Beach_0002_b.jpg", "1987_Beach_0003.jpg", "1987_Beach_0003_a.jpg" }, names);
			using (var stream = File.OpenRead(Path.Combine(folder, "1987_Beach_0002_a_b.jpg")))
			{
				var meta = MetaDataEditor.GetCustomMetadata(stream);
				Assert.True(meta.isScanned && meta.isBack && meta.isAutoEnh);
				Assert.Contains("Beach", MetaDataEditor.GetTags(stream));
			}
		}
			[Fact]
		public void NumberingContinuesAfterPhotosAlreadyInTheFolder()
		{
			var app = new App(App.completed, "1.jpg");
			Directory.CreateDirectory(app.photos);
			// An empty FastFoto_0007.jpg is enough to make the next scan, which has no subject,
			// start at 0008.
			File.WriteAllText(Path.Combine(app.photos, "FastFoto_0007.jpg"), "");
			app.Run("wait window_main", "press window_main OnClickScan:", "wait scan_name_file",
				"press window_scan OnClickBeginScanning:", "wait scan_repeat", "press window_scan OnDoneScanClick:", "wait !window_scan");
			Assert.True(File.Exists(Path.Combine(app.photos, "FastFoto_0008_a.jpg")));
		}
	}

	/// <summary>
	/// Sessions one after another in one run of the app; Photos' import script shows the paths that
	/// each session's done event hands on.
	/// </summary>
	[Collection("Photos app")]
	public class ScanSessionTests
	{
		[Fact]
		public void EachSessionStartsCleanAfterAFinishedACancelledAndAnEmptyFeederSession()
		{
			// Forty photos keep the scan running long enough for "sleep 1" and the close to land
			// mid-batch.
			string[] three = { "1.jpg", "2.jpg", "2_b.jpg", "3.jpg" }, forty = Enumerable.Range(10, 40).Select(n => n + ".jpg").ToArray();
			var app = new App(App.completed.Replace("}", ", \"should_save_photos_to_apple_photos\": true}"));
			var preferences = Path.Combine(app.home, "Library/Containers/com.apple.Photos/Data/Library/Preferences");
			Directory.CreateDirectory(preferences);
			File.WriteAllText(Path.Combine(preferences, "com.apple.Photos.plist"), "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict>"
				+ "<key>IPXDefaultLibraryURLBookmark</key><data>Ym9vaw==</data></dict></plist>");
			object[] Session(string[] feeder, string start, string subject, params string[] scan) =>
				new object[] { (Action)(() => app.Feed(feeder)), start, "wait scan_name_file", "set window_scan textFieldSubject " + subject,
					"press window_scan OnClickBeginScanning:" }.Concat(scan).ToArray();
			// This event starts a session the way the scanner's button does, without the main
			// window's Scan button.
			const string button = "event FFap StJb JbSc=\"MIVOLIX FF-640\" JbBt=1";
			string[] done = { "wait scan_repeat", "show window_scan", "press window_scan OnDoneScanClick:", "wait !window_scan" };
			var steps = new[] { new object[] { "wait window_main" }, Session(three, "press window_main OnClickScan:", "Party", done),
				Session(three, button, "Zoo", new[] { "wait scan_repeat", "show window_scan", "press window_scan OnScanNextBathClick:",
					"wait scan_progress" }.Concat(done).ToArray()),
				Session(forty, button, "Cancelled", "wait scan_progress", "sleep 1", "close window_scan", "wait !window_scan"),
				Session(three, button, "After", done), Session(new string[0], button, "Empty", "wait alert", "answer 1", "wait !window_scan"),
				Session(three, button, "Filled", done) };
			var output = DropboxTests.WithPrograms(new[] { "/Applications/Photos.app" }, new string[0], () => app.Run(steps.SelectMany(s => s).ToArray()));

			// Party 3; Zoo 3 and then 6 after its second batch; After 3; Filled 3. Cancelled and
			// Empty never show a count.
			Assert.Equal(new[] { "3", "3", "6", "3", "3" }, Regex.Matches(output, "label_foto_count = NSTextField text \"(\\d+) photos scanned\"")
				.Cast<Match>().Select(m => m.Groups[1].Value));
			Func<string, string[]> saved = subject => Directory.Exists(Path.Combine(app.photos, subject))
				? Directory.GetFiles(Path.Combine(app.photos, subject)).Select(Path.GetFileName).OrderBy(n => n).ToArray() : new string[0];
			foreach (var subject in new[] { "Party", "After", "Filled" })
				Assert.Equal(new[] { "_0001.jpg", "_0001_a.jpg", "_0002.jpg", "_0002_a.jpg", "_0002_a_b.jpg", "_0002_b.jpg", "_0003.jpg", "_0003_a.jpg" }
					.Select(n => subject + n), saved(subject));
			// Zoo's two batches of three number on from each other, giving _a files 0001 to 0006.
			Assert.Equal(Enumerable.Range(1, 6).Select(n => $"Zoo_{n:0000}_a.jpg"), saved("Zoo").Where(n => n.EndsWith("_a.jpg")));
			// At least one photo and fewer than all forty are saved before the cancel.
			Assert.InRange(saved("Cancelled").Count(n => n.EndsWith("_a.jpg")), 1, 39);
			Assert.Contains("(NOMEDIA)", output);
			// Each session's done event hands on its own saved files, and only those.
			var scripts = output.Split('\n').Where(l => l.StartsWith("[applescript]")).ToArray();
			// One import script per session, the cancelled and empty ones included.
			Assert.Equal(6, scripts.Length);
			foreach (var script in scripts)
				Assert.Equal(saved(Regex.Match(script, "set TestAlbumName to \"(\\w+)\"").Groups[1].Value),
					Regex.Matches(Regex.Match(script, "set argv to \\{(.*?)\\}").Groups[1].Value, "//([^/\"]+)\"").Cast<Match>()
						.Select(m => m.Groups[1].Value).OrderBy(n => n));
		}
	}
}
