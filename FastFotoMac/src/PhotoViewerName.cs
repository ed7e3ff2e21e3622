namespace FastFotoMac
{
	/// <summary>
	/// Application names compared against running photo viewer apps.
	/// </summary>
	public static class PhotoViewerName
	{
		public const string preview = "Preview";
		public const string photos = "Photos";
		public const string finder = "Finder";
		public const string iPhoto = "iPhoto";
	}
}
