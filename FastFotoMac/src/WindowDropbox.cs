/*
 * Registers the Dropbox window class so that nib files can create it; it adds no behaviour to
 * NSWindow beyond the two constructors.
 */
using System;
using Foundation;
using AppKit;

namespace FastFotoMac
{
    [Register("WindowDropbox")]
    public class WindowDropbox : NSWindow
    {
        public WindowDropbox(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WindowDropbox(NSCoder coder) : base(coder)
        {
        }
    }
}
