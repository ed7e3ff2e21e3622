using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore.ScanJob.MetaData;
using FastFotoCore.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FastFoto.Tests
{
	/// <summary>
	/// Points ApplicationData (and with it config.json) at a fresh folder and loads the config.
	/// </summary>
	public static class TestHome
	{
		public static string Init()
		{
			// A new folder on every call, so no test sees a config.json left by an earlier one.
			var home = Path.Combine(Path.GetTempPath(), "fastfoto-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			// Set before ConfigManager.Init, which is what reads the config; the variable is
			// process-wide, so each Init moves every later test as well.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
			ConfigManager.Init();
			return home;
		}
	}

	public class ConfigManagerTests
	{
		[Fact]
		public void RestorePointBringsBackEarlierSettings()
		{
			TestHome.Init();
			ConfigManager.defaultPhotoPrefixName = "Before";
			ConfigManager.CreateRestorePoint();
			// Right after a restore point the config counts as unchanged.
			Assert.False(ConfigManager.isConfigChanged);

			ConfigManager.defaultPhotoPrefixName = "After";
			Assert.True(ConfigManager.isConfigChanged);
			ConfigManager.RestoreFromLastPoint();
			Assert.Equal("Before", ConfigManager.defaultPhotoPrefixName);
			// The restore writes config.json too, not only the value in memory.
			Assert.Contains("Before", File.ReadAllText(ConfigManager.pathToConfig));
		}

		[Fact]
		public void SettingsChangedAfterAResetAreSaved()
		{
			TestHome.Init();
			ConfigManager.ResetConfig();
			ConfigManager.defaultPhotoPrefixName = "AfterReset";
			Assert.Contains("AfterReset", File.ReadAllText(ConfigManager.pathToConfig));
		}

		[Fact]
		public void ResettingThePhotoFolderEndsWhenPicturesCannotBeWritten()
		{
			var home = TestHome.Init();
			var pictures = Path.Combine(home, "Pictures");
			// A plain file takes the Pictures path, so no folder can be made or written there.
			File.WriteAllText(pictures, "");
			Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", pictures);
			try
			{
				// Run on its own task, so a call that never returns fails after 10000 ms instead
				// of hanging the test run.
				Assert.True(Task.Run(() => ConfigManager.ResetPathToSavePhoto()).Wait(10000), "ResetPathToSavePhoto did not return");
			}
			finally
			{
				// Cleared even on failure, because environment variables outlive the test in this
				// process.
				Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", null);
			}
		}
	}

	public class FileUtilityTests
	{
		[Fact]
		public void WritabilityProbeKeepsAnExistingTempFolder()
		{
			var home = TestHome.Init();
			// The probe must leave an existing "temp" folder and its files in place.
			Directory.CreateDirectory(Path.Combine(home, "temp"));
			File.WriteAllText(Path.Combine(home, "temp", "notes.txt"), "mine");
			Assert.True(FileUtility.IsDirectoryWritable(home));
			Assert.True(File.Exists(Path.Combine(home, "temp", "notes.txt")));
		}
	}

	public class MetaDataEditorTests
	{
		[Fact]
		public void TextAndEarlierSegmentsSurviveEdits()
		{
			using (var stream = new MemoryStream())
			{
				using (var bitmap = new Bitmap(40, 30))
					bitmap.Save(stream, ImageFormat.Jpeg);
				var meta = new FFMetaData { isScanned = true };
				// A photo given metadata twice holds two packets with the date's Exif segment between them.
				MetaDataEditor.AddMetaInfo(stream, new[] { "Beach" }, new DateTime(1987, 6, 5), meta,
					new FFTextCaption { text = "Café & Zoë", fontSize = 18, fontFamily = "Hiragino 角ゴ" });
				MetaDataEditor.AddMetaInfo(stream, new[] { "Sea" }, null, meta);
				MetaDataEditor.ModifyTags(stream, new[] { "Zürich", "東京" });

				Assert.Equal(new[] { "Zürich", "東京" }, MetaDataEditor.GetTags(stream));
				var caption = MetaDataEditor.GetTextCaption(stream);
				Assert.Equal("Café & Zoë", caption.text);
				Assert.Equal("Hiragino 角ゴ", caption.fontFamily);
				// Exif dates are stored as ASCII "yyyy:MM:dd HH:mm:ss".
				Assert.Contains("1987:06:05 00:00:00", Encoding.ASCII.GetString(stream.ToArray()));
				stream.Position = 0;
				using (var image = Image.FromStream(stream))
					Assert.Equal(40, image.Width);
			}
		}
	}

	public class LocalizationManagerTests
	{
		[Fact]
		public void ReturnsEnglishStrings()
		{
			Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
			TestHome.Init();
			Assert.True(LocalizationManager.HasKey("general_error"));
			Assert.Contains("{0}", LocalizationManager.GetLocalizedString("general_error"));
			// An unknown key gives the text "missing key" rather than throwing.
			Assert.Equal("missing key", LocalizationManager.GetLocalizedString("no_such_key"));
		}
	}
}
