using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;

namespace FastFotoMac 
{
    /// <summary>
    /// Window class for the setup wizard; all behaviour lives in WindowSetupController.
    /// </summary>
    [Register("WindowSetup")]
    public class WindowSetup : NSWindow 
    {
        
        #region Constructors
        
        // Called when created from unmanaged code
        public WindowSetup (IntPtr handle) : base (handle) 
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public WindowSetup (NSCoder coder) : base (coder)
        {
        }
        
        #endregion
    }
}
