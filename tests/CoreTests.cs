using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore.ScanJob.MetaData;
using FastFotoCore.ScanJob.Protocols;
using FastFotoCore.TransportClientServer;
using Newtonsoft.Json.Linq;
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

		public static string MakeJpeg(string folder, string name = "photo.jpg")
		{
			var path = Path.Combine(folder, name);
			using (var bitmap = new Bitmap(8, 8))
				bitmap.Save(path, ImageFormat.Jpeg);
			return path;
		}
	}

	public class MetaDataEditorTests
	{
		[Fact]
		public void MetadataIsWrittenAndReadBack()
		{
			var path = TestHome.MakeJpeg(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
			{
				var meta = new FFMetaData { isAutoEnh = true, isBack = true, isScanned = true };
				MetaDataEditor.AddMetaInfo(stream, new[] { "Family", "Summer & Sea" }, null, meta,
					new FFTextCaption { text = "At the beach", fontSize = 30, fontFamily = "Helvetica" });
				MetaDataEditor.AddExif(stream, new DateTime(1987, 6, 5, 4, 3, 2), MetaDataEditor.Orientation.Orientation90);

				Assert.Equal(new[] { "Family", "Summer & Sea" }, MetaDataEditor.GetTags(stream));
				var read = MetaDataEditor.GetCustomMetadata(stream);
				Assert.True(read.isAutoEnh && read.isBack && read.isScanned);
				Assert.False(read.isRedEyes || read.isColorRestorated);
				var caption = MetaDataEditor.GetTextCaption(stream);
				Assert.Equal("At the beach", caption.text);
				Assert.Equal(30, caption.fontSize);

				MetaDataEditor.ModifyTags(stream, new[] { "One", "Two", "Three" });
				Assert.Equal(new[] { "One", "Two", "Three" }, MetaDataEditor.GetTags(stream));
				Assert.Equal("At the beach", MetaDataEditor.GetTextCaption(stream).text);
			}
			using (var image = Image.FromFile(path))
			{
				Assert.Equal(6, image.GetPropertyItem(0x0112).Value[0]);
				Assert.Equal("1987:06:05 04:03:02", Encoding.ASCII.GetString(image.GetPropertyItem(0x9003).Value).TrimEnd('\0'));
			}
		}

		[Fact]
		public void PhotoWithoutMetadataIsLeftAlone()
		{
			var path = TestHome.MakeJpeg(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
			var before = File.ReadAllBytes(path);
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
			{
				Assert.Null(MetaDataEditor.GetCustomMetadata(stream));
				Assert.Empty(MetaDataEditor.GetTags(stream));
				MetaDataEditor.ModifyTags(stream, new[] { "x" });
				MetaDataEditor.ModifyExif(stream, DateTime.Now, MetaDataEditor.Orientation.Orientation180);
			}
			Assert.Equal(before, File.ReadAllBytes(path));
		}
	}

	public class ConfigManagerTests
	{
		[Fact]
		public void SettingsPersistToConfigJson()
		{
			TestHome.Init();
			ConfigManager.isAutoEnhance = false;
			ConfigManager.defaultPhotoPrefixName = "Holiday";
			Assert.False((bool)JObject.Parse(File.ReadAllText(ConfigManager.pathToConfig))["auto_enchance"]);

			ConfigManager.Init();
			Assert.False(ConfigManager.isAutoEnhance);
			Assert.Equal("Holiday", ConfigManager.defaultPhotoPrefixName);
		}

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

		[Fact]
		public void ResetConfigStillSavesAfterwards()
		{
			TestHome.Init();
			ConfigManager.defaultPhotoPrefixName = "Old";
			ConfigManager.ResetConfig();
			ConfigManager.defaultPhotoPrefixName = "New";
			Assert.Equal("New", (string)JObject.Parse(File.ReadAllText(ConfigManager.pathToConfig))["photo_prefix_name"]);
		}
	}

	public class TransportTests
	{
		[Fact]
		public void ServerAndClientExchangePingPongAndAsyncMessages()
		{
			var server = new TransportServer();
			server.InitializeConnection();
			var client = new TransportClient();
			var received = new ManualResetEventSlim();
			ScanUpdate update = default(ScanUpdate);

			// Each side answers a Ping with a Pong and files Pongs as responses, as ScanJob and
			// the scan service do.
			server.handleMessageDelegate += message => {
				if (message.message is Ping) server.SendMessageAsync(new Pong(), message.messageNumber);
				if (message.message is Pong) server.responsesQueue[message.messageNumber] = message.message;
			};
			client.handleMessageDelegate += message => {
				if (message.message is Ping) client.SendMessageAsync(new Pong(), message.messageNumber);
				if (message.message is Pong) client.responsesQueue[message.messageNumber] = message.message;
				if (message.message is ScanUpdate) { update = (ScanUpdate)message.message; received.Set(); }
			};

			var accept = new Thread(server.AcceptClient);
			accept.Start();
			Assert.True(client.InitializeConnection(server.listenerPort.Value));
			accept.Join();
			server.BeginReading("server read");
			client.BeginReading("client read");

			Assert.True(server.IsConnected());
			Assert.True(client.IsConnected());

			server.SendMessageAsync(new ScanUpdate { pathToScannedFoto = "/tmp/a.jpg", pageNumber = 1, frameNumber = 2 });
			Assert.True(received.Wait(5000));
			Assert.Equal("/tmp/a.jpg", update.pathToScannedFoto);
			Assert.Equal(2, update.frameNumber);

			client.Disconnect();
			server.Disconnect();
		}

		[Fact]
		public void MessagesMustBeSerializable()
		{
			Assert.Throws<System.Runtime.Serialization.SerializationException>(() => new TransportMessage(new ManualResetEventSlim(), 1));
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
