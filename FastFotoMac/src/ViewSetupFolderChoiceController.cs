/*
 * Wraps ViewSetupFolderChoice in a view controller registered as folder_choice, the key that
 * ViewSetupDetectScanner passes to UiManager.ShowView once a scanner is found. Show ignores its
 * parameters and calls the view's OnShow, which reloads the texts, folder and prefix from config.
 * The parameterless constructor loads the ViewSetupFolderChoice nib from the main bundle.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [Register("ViewSetupFolderChoiceController")]
    [AttView("folder_choice")]
    public class ViewSetupFolderChoiceController : NSViewController, IView
    {
        #region Constructors
        
        // Called when created from unmanaged code
        public ViewSetupFolderChoiceController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ViewSetupFolderChoiceController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        // Call to load from the XIB/NIB file
        public ViewSetupFolderChoiceController () : base ("ViewSetupFolderChoice", NSBundle.MainBundle)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {
        }
        #endregion

        public new ViewSetupFolderChoice View
        {
            get
            {
                // Casts the nib's root view, so a root view of another type throws
                // InvalidCastException.
                return (ViewSetupFolderChoice)base.View;
            }
        }

        #region Implementation of IView

        public void Show(params object[] parameters)
        {
            View.OnShow();
        }

        #endregion
    }
}
