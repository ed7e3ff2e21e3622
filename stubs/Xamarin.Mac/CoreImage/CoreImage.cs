// Stand-in for Xamarin.Mac's CoreImage: only the EXIF orientation values.
namespace CoreImage
{
	public enum CIImageOrientation
	{
		TopLeft = 1,
		TopRight = 2,
		BottomRight = 3,
		BottomLeft = 4,
		LeftTop = 5,
		RightTop = 6,
		RightBottom = 7,
		LeftBottom = 8,
	}
}
