using System;
using Foundation;
using AppKit;

namespace FastFotoMac.View
{
	[Register("BlueImageButton")]
	public class BlueImageButton : ImageButton
	{
		#region Constructors

		// Called when created from unmanaged code
		public BlueImageButton (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public BlueImageButton (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Blue fill with white title; TitleColor also clears the bezel, since any non-null
			// colour sets Bordered to false.
			BackgroundColor = NSColor.FromRgb (20f / 255.0f, 119f / 255.0f, 213f / 255.0f);
			TitleColor = NSColor.FromRgb (1f, 1f, 1f);
		}
	}
}
