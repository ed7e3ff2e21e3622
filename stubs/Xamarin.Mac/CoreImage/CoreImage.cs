// Stand-in for Xamarin.Mac's CoreImage: only the EXIF orientation values.
namespace CoreImage
{
	public enum CIImageOrientation
	{
		TopLeft = 1,
		BottomRight = 3,
		RightTop = 6,
		LeftBottom = 8,
	}
}
