/*
 * Window class that the nib instantiates for the Google Drive setup window; it adds only the two
 * native constructors and no behaviour of its own.
 */
using System;
using Foundation;
using FastFotoCore;
using AppKit;

namespace FastFotoMac
{
    [Register("WindowGoogleDriveSetup")]
    public class WindowGoogleDriveSetup : NSWindow
    {
        public WindowGoogleDriveSetup(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public WindowGoogleDriveSetup(NSCoder coder) : base(coder)
        {
        }
    }
}
