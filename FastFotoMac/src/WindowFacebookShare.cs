using System;
using Foundation;
using ObjCRuntime;
using AppKit;

namespace FastFotoMac
{
	/// <summary>
	/// Window that hosts the share, progress and done views, loaded from the "WindowFacebookShare"
	/// nib.
	/// </summary>
	[Register ("WindowFacebookShare")]
	public class WindowFacebookShare : NSWindow
	{
		// Called when created from unmanaged code
		public WindowFacebookShare (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowFacebookShare (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
	}
}
