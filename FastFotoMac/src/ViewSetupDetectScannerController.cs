/*
 * Wraps ViewSetupDetectScanner in a view controller that UiManager knows under the key
 * detect_scanner. Show ignores its parameters and calls the view's OnShow, which refreshes the
 * texts and starts scanner detection. The parameterless constructor loads the
 * ViewSetupDetectScanner nib from the main bundle.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [Register("ViewSetupDetectScannerController")]
    [AttView("detect_scanner")]
    public class ViewSetupDetectScannerController : NSViewController, IView
    {
        #region Constructors
        
        // Called when created from unmanaged code
        public ViewSetupDetectScannerController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ViewSetupDetectScannerController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        // Call to load from the XIB/NIB file
        public ViewSetupDetectScannerController () : base ("ViewSetupDetectScanner", NSBundle.MainBundle)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {
        }
        #endregion

        public new ViewSetupDetectScanner View
        {
            get
            {
                // Casts the nib's root view, so a root view of any other type throws
                // InvalidCastException here.
                return (ViewSetupDetectScanner)base.View;
            }
        }

        public void Show(params object[] parameters)
        {
            View.OnShow();
        }
    }
}
