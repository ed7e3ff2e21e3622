/*
 * A view registered with Objective-C whose coordinate origin is the top-left, because IsFlipped
 * returns true. The view always reports that autoresizing masks are not turned into constraints,
 * whatever value is set.
 */
using System;
using Foundation;
using AppKit;

namespace FastFotoMac
{
    /// <summary>
    /// Flipped view, just for checking flipped coordinates
    /// </summary>
    [Register("NSViewFlipped")]
    public class NSViewFlipped : NSView
    {
        public NSViewFlipped(IntPtr handle) : base(handle)
        {
        }

        public override bool IsFlipped => true;

        public override bool TranslatesAutoresizingMaskIntoConstraints
        {
            get { return false; }
            set { base.TranslatesAutoresizingMaskIntoConstraints = value; }
        }
    }
}
