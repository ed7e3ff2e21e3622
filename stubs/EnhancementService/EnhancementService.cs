// Stand-in for the image-enhancement engine that EnhancementProvider's Provider.ProcessImage starts.
// Arguments, by position: "source path" isBackside saveOrig restore removeRedEyes enhance fileType
// (booleans as True/False; fileType TIFF, PNG, or else JPEG). Next to the source "dir/name.ext" it writes, in
// that file type (.tif, .png or .jpg), the original "dir/name.jpg" when saveOrig is True and the enhanced
// "dir/name_a.jpg" always, both mirrored left to right for a back side. Enhancing stretches the levels so the
// darkest and lightest 0.5% of pixels reach black and white: over all channels together for enhance, per
// channel for restore (which takes out a faded colour cast). Red-eye removal is accepted and does nothing.
// Exit code 0 on success, 1 on failure.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace EnhancementService
{
	static class Program
	{
		static int Main(string[] args)
		{
			try
			{
				string source = args[0];
				bool isBackside = bool.Parse(args[1]), saveOrig = bool.Parse(args[2]), restore = bool.Parse(args[3]);
				bool enhance = bool.Parse(args[5]);
				string type = args.Length > 6 ? args[6].ToUpperInvariant() : "JPEG";
				var format = type == "TIFF" ? ImageFormat.Tiff : type == "PNG" ? ImageFormat.Png : ImageFormat.Jpeg;
				string extension = type == "TIFF" ? ".tif" : type == "PNG" ? ".png" : ".jpg";
				string noExtension = Path.Combine(Path.GetDirectoryName(source), Path.GetFileNameWithoutExtension(source));

				using (var loaded = new Bitmap(source))
				using (var original = loaded.Clone(new Rectangle(0, 0, loaded.Width, loaded.Height), PixelFormat.Format32bppArgb))
				{
					if (isBackside) original.RotateFlip(RotateFlipType.RotateNoneFlipX);
					if (saveOrig) original.Save(noExtension + extension, format);
					if (enhance || restore) StretchLevels(original, restore);
					original.Save(noExtension + "_a" + extension, format);
				}
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("EnhancementService: " + e.Message);
				return 1;
			}
		}

		/// <summary>Maps each channel's 0.5% and 99.5% points to 0 and 255, per channel or over all three.</summary>
		static void StretchLevels(Bitmap image, bool perChannel)
		{
			var rectangle = new Rectangle(0, 0, image.Width, image.Height);
			var data = image.LockBits(rectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			var bytes = new byte[data.Stride * data.Height];
			Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);

			var histogram = new int[3, 256];
			for (int i = 0; i < bytes.Length; i += 4)
				for (int c = 0; c < 3; c++)
					histogram[perChannel ? c : 0, bytes[i + c]]++;
			int channels = perChannel ? 3 : 1, clip = bytes.Length / 4 * (perChannel ? 1 : 3) / 200;
			var low = new int[3];
			var high = new int[3];
			for (int c = 0; c < channels; c++)
			{
				int sum = 0;
				for (low[c] = 0; low[c] < 255 && (sum += histogram[c, low[c]]) <= clip; low[c]++) { }
				sum = 0;
				for (high[c] = 255; high[c] > 0 && (sum += histogram[c, high[c]]) <= clip; high[c]--) { }
			}

			for (int i = 0; i < bytes.Length; i += 4)
				for (int c = 0; c < 3; c++)
				{
					int k = perChannel ? c : 0;
					if (high[k] > low[k])
						bytes[i + c] = (byte)Math.Max(0, Math.Min(255, (bytes[i + c] - low[k]) * 255 / (high[k] - low[k])));
				}
			Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
			image.UnlockBits(data);
		}
	}
}
