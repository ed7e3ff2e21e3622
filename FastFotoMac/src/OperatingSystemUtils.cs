using System;
using System.Runtime.InteropServices;
using CoreGraphics;

namespace FastFotoMac
{
	/// <summary>
	/// Native CoreGraphics calls for sending synthetic key events and listing on-screen windows.
	/// </summary>
	public static class OperatingSystemUtils
	{
		[DllImport("/System/Library/Frameworks/ApplicationServices.framework/Versions/A/Frameworks/CoreGraphics.framework/CoreGraphics")]
		public static extern IntPtr CGEventCreateKeyboardEvent(IntPtr source, ushort virtualKey, bool keyDown);
		[DllImport("/System/Library/Frameworks/ApplicationServices.framework/Versions/A/Frameworks/CoreGraphics.framework/CoreGraphics")]
		public static extern IntPtr CGEventSourceCreate(CGEventSourceStateID stateID);
		[DllImport("/System/Library/Frameworks/ApplicationServices.framework/Versions/A/Frameworks/CoreGraphics.framework/CoreGraphics")]
		public static extern void CGEventPost(CGEventTapLocation tap, IntPtr @event);
		[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
		public static extern void CFRelease(IntPtr cf);
		[DllImport("/System/Library/Frameworks/QuartzCore.framework/QuartzCore")]
		public static extern IntPtr CGWindowListCopyWindowInfo(CGWindowListOption option, uint relativeToWindow);
	}
}
