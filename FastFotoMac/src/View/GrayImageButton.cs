using System;
using Foundation;
using AppKit;

namespace FastFotoMac.View
{
	[Register("GrayImageButton")]
	public class GrayImageButton : ImageButton
	{
		#region Constructors

		// Called when created from unmanaged code
		public GrayImageButton (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public GrayImageButton (NSCoder coder) : base (coder)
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

			// Runs after the base so the border colour and tracking area are already set; gives a
			// light gray fill of 200 on each channel.
			BackgroundColor = NSColor.FromRgb (200f / 255.0f, 200f / 255.0f, 200f / 255.0f);
		}
	}
}
