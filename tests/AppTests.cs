using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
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
		public static readonly string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));

		public readonly string home = Path.Combine(Path.GetTempPath(), "fastfoto-app-" + Guid.NewGuid().ToString("N"));
		public readonly string photos;
		public readonly string feeder;
		public string lang;

		public App(string config = "{}", params string[] feederPhotos)
		{
			photos = Path.Combine(home, "photos");
			feeder = Path.Combine(home, "feeder");
			Directory.CreateDirectory(Path.Combine(home, "Mivolix", "FastFoto"));
			Directory.CreateDirectory(feeder);
			File.WriteAllText(Path.Combine(home, "Mivolix", "FastFoto", "config.json"),
				config.Replace("PHOTOS", photos.Replace("\\", "\\\\")));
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

		public string Run(params string[] commands)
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
			start.EnvironmentVariables["PATH"] = Path.Combine(root, "stubs", "macos") + ":" + Environment.GetEnvironmentVariable("PATH");
			using (var process = Process.Start(start))
			{
				var error = process.StandardError.ReadToEndAsync();
				process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
				process.StandardInput.Close();
				var output = process.StandardOutput.ReadToEndAsync();
				Assert.True(process.WaitForExit(120000), "the app did not quit");
				return output.Result + error.Result;
			}
		}

		public const string completed = "{\"is_configuration_completed\": true, \"path_to_save_photo\": \"PHOTOS\", \"should_scan_photo_back\": true}";
	}

	public class AppStartTests
	{
		[Fact]
		public void ErrorDialogFromAScanThreadWaitsForTheAnswer()
		{
			// An empty feeder fails in the scan helper; its error reaches the app on the
			// transport's thread, which waits on the dialog before it ends the scan.
			var output = new App(App.completed).Run("wait window_main", "press window_main OnClickScan:",
				"wait scan_name_file", "press window_scan OnClickBeginScanning:", "wait alert", "sleep 1",
				"windows", "answer 1", "wait !window_scan");
			var alert = output.IndexOf("[alert]");
			Assert.Contains("NOMEDIA", output.Substring(alert));
			Assert.True(output.IndexOf("WindowScanController window_scan", alert) > alert);
			Assert.Contains("wait: gone: window_scan", output);
		}
	}

	public class ScanTests
	{
		[Fact]
		public void BatchSavesNumberedPhotosWithMetadataAndOpensTheViewer()
		{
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
			File.WriteAllText(Path.Combine(app.photos, "FastFoto_0007.jpg"), "");
			app.Run("wait window_main", "press window_main OnClickScan:", "wait scan_name_file",
				"press window_scan OnClickBeginScanning:", "wait scan_repeat", "press window_scan OnDoneScanClick:", "wait !window_scan");
			Assert.True(File.Exists(Path.Combine(app.photos, "FastFoto_0008_a.jpg")));
		}

		[Fact]
		public void ClosingTheScanWindowWhileScanningCancelsTheJob()
		{
			var app = new App(App.completed, Enumerable.Range(10, 40).Select(n => n + ".jpg").ToArray());
			var output = app.Run("wait window_main", "press window_main OnClickScan:", "wait scan_name_file",
				"press window_scan OnClickBeginScanning:", "wait scan_progress", "sleep 1", "close window_scan", "wait !window_scan");
			Assert.Contains("wait: gone: window_scan", output);
			Assert.InRange(Directory.GetFiles(app.photos, "*_a.jpg").Length, 1, 39);
		}
	}
}
