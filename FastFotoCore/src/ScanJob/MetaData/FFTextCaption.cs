/*
 * Holds a caption's text, font family and font size, 24 by default.
 */
namespace FastFotoCore.ScanJob.MetaData {
	public class FFTextCaption {
		public string text = string.Empty;
		public int fontSize = 24;
		public string fontFamily = string.Empty;
	}
}
