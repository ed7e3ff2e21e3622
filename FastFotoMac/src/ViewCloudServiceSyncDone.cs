/*
 * A view class registered with the Objective-C runtime under its own name; both native
 * constructors run an empty Initialize, so it adds nothing to NSView.
 */
using System;
using Foundation;
using AppKit;

namespace FastFotoMac
{
    [Register("ViewCloudServiceSyncDone")]
    public class ViewCloudServiceSyncDone : NSView
    {
        public ViewCloudServiceSyncDone(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewCloudServiceSyncDone(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
    }
}
