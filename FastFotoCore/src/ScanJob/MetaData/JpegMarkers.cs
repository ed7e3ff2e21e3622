namespace FastFotoCore.ScanJob.MetaData
{
	/// <summary>
	/// The JPEG marker bytes that follow 0xFF and that MetaDataEditor reads.
	/// </summary>
	public enum JpegMarkers : byte
	{
		SOI = 0xD8,
		EOI = 0xD9,
		APP1 = 0xE1
	}
}
