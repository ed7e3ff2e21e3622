using System;
using System.IO;
using FastFotoCore.Config;
using FastFotoCore.Localization;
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
			var home = Path.Combine(Path.GetTempPath(), "fastfoto-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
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
			Assert.False(ConfigManager.isConfigChanged);

			ConfigManager.defaultPhotoPrefixName = "After";
			Assert.True(ConfigManager.isConfigChanged);
			ConfigManager.RestoreFromLastPoint();
			Assert.Equal("Before", ConfigManager.defaultPhotoPrefixName);
			Assert.Contains("Before", File.ReadAllText(ConfigManager.pathToConfig));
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
			Assert.Equal("missing key", LocalizationManager.GetLocalizedString("no_such_key"));
		}
	}
}
