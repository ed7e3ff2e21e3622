using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FastFotoCore.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FastFoto.Tests
{
	public class LanguageTests
	{
		/// <summary>
		/// Reads "&lt;assembly name&gt;.Resources.&lt;language&gt;.txt" from the assembly that
		/// holds LocalizationManager and parses it as one JSON object. A missing resource fails the
		/// assertion here instead of reaching the parse.
		/// </summary>
		static JObject Load(string language)
		{
			var assembly = typeof(LocalizationManager).Assembly;
			using (var stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.Resources.{language}.txt"))
			{
				Assert.True(stream != null, language + ".txt is not embedded");
				using (var reader = new StreamReader(stream))
					return JObject.Parse(reader.ReadToEnd());
			}
		}

		/// <summary>
		/// Sorted "{n}" tokens joined by spaces, so a translation may move placeholders but not add
		/// or drop one: "{1} of {0}" and "{0} of {1}" both give "{0} {1}". Null text gives "".
		/// </summary>
		static string Placeholders(JToken text) =>
			string.Join(" ", Regex.Matches((string)text ?? "", @"\{\d+\}").Cast<Match>().Select(m => m.Value).OrderBy(v => v));

		[Fact]
		public void EveryLanguageHoldsEnglishKeysAndPlaceholders()
		{
			var english = Load("English").Properties().ToList();
			foreach (var language in LocalizationManager.allLanguages)
			{
				var strings = Load(language);
				var keys = strings.Properties().Select(p => p.Name).ToList();
				var englishKeys = english.Select(p => p.Name).ToList();
				// SequenceEqual also demands the English key order, not only the same set of keys.
				Assert.True(keys.SequenceEqual(englishKeys), $"{language}: missing {string.Join(",", englishKeys.Except(keys))}; extra {string.Join(",", keys.Except(englishKeys))}");
				foreach (var p in english)
					Assert.True(Placeholders(p.Value) == Placeholders(strings[p.Name]), $"{language}: {p.Name}");
			}
		}

		[Theory]
		[InlineData("de_DE.UTF-8", "Scannen")]
		[InlineData("ar_SA.UTF-8", "مسح")]
		public void MainWindowFollowsTheSystemLanguage(string lang, string scan)
		{
			var output = new App(App.completed) { lang = lang }.Run("wait window_main", "show window_main");
			Assert.Contains($"labelButtonScan = NSTextField text \"{scan}\"", output);
		}

		[Fact]
		public void RightToLeftDialogsOpenAndClose()
		{
			var app = new App(App.completed.Replace("}", ", \"is_dropbox_configured\": true}")) { lang = "ar_SA.UTF-8" };
			var output = app.Run("wait window_main",
				"call FastFotoService showPhotosIsNotSetupWindow", "wait window_cancel_rtl", "show window_cancel_rtl",
				"press window_cancel_rtl onClickCancel: buttonCancel", "wait !window_cancel_rtl",
				"call FastFotoService disableDropbox", "wait window_disable_cloud_service_rtl",
				"press window_disable_cloud_service_rtl OnClickDisable: buttonDisable", "wait !window_disable_cloud_service_rtl");
			Assert.Contains("buttonCancel = NSButton title \"إلغاء\"", output);
			Assert.Contains("wait: gone: window_cancel_rtl", output);
			Assert.Contains("wait: gone: window_disable_cloud_service_rtl", output);
			Assert.Contains("\"is_dropbox_configured\": false", File.ReadAllText(Path.Combine(app.home, "Mivolix", "FastFoto", "config.json")));
		}
	}
}
