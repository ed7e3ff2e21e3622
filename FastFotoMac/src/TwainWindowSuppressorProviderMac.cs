using System;
using FastFotoCore.TwainMessageSuppressor;

namespace FastFotoMac
{
	/// <summary>
	/// The Mac TWAIN driver opens no window of its own, so there is nothing to suppress: the flag
	/// is only kept.
	/// </summary>
	public class TwainWindowSuppressorProviderMac : ITwainWindowSuppressorProvider
	{
		public Action onWindowSupressed { get; set; }

		public bool shouldSuppress { get; set; }
	}
}
