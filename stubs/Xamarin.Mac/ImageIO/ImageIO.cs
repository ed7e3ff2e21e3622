// Stand-in for Xamarin.Mac's ImageIO: CGImageSource reads an image file's size and EXIF
// orientation with System.Drawing.
using System;
using CoreImage;
using Foundation;

namespace ImageIO
{
	public class CGImageOptions
	{
	}

	public class CGImageProperties
	{
		public CIImageOrientation? Orientation { get; set; }
		public int? PixelWidth { get; set; }
		public int? PixelHeight { get; set; }
	}

	public class CGImageSource : IDisposable
	{
		readonly string _path;
		CGImageSource (string path) { _path = path; }

		public static CGImageSource FromUrl (NSUrl url)
		{
			var path = url?.Path;
			return path != null && System.IO.File.Exists (path) ? new CGImageSource (path) : null;
		}

		public CGImageProperties GetProperties (CGImageOptions options)
		{
			try {
				using (var image = System.Drawing.Image.FromFile (_path)) {
					// Only size and orientation are filled; ImageIO fills many more properties.
					var props = new CGImageProperties { PixelWidth = image.Width, PixelHeight = image.Height };
					foreach (var item in image.PropertyItems)
						if (item.Id == 0x0112 && item.Value.Length >= 2)
							props.Orientation = (CIImageOrientation) BitConverter.ToUInt16 (item.Value, 0);
					return props;
				}
			} catch (Exception) {
				return null;
			}
		}

		public void Dispose () { }
	}
}
