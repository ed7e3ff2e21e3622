/*
 * Controller that exposes the congratulations view to the UI manager under the name given in
 * AttView. Its Show call forwards to the view's OnShow.
 */
using FastFotoCore.Ui;
using Foundation;
using AppKit;
using UiInterface = FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [AttView("congratulations")]
    [Register ("ViewSetupCongratulationsController")]
    public partial class ViewSetupCongratulationsController : NSViewController, UiInterface.IView
    {
        #region Constructors
        
        // Called when created from unmanaged code
        public ViewSetupCongratulationsController (System.IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ViewSetupCongratulationsController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        /// <summary>
        /// Loads the nib named ViewSetupCongratulations from the main bundle.
        /// </summary>
        public ViewSetupCongratulationsController() : base("ViewSetupCongratulations", NSBundle.MainBundle)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {
        }
        
        #endregion

        /// <summary>
        /// The cast requires the nib's root view to be a ViewSetupCongratulations.
        /// </summary>
        public new ViewSetupCongratulations View
        {
            get { return (ViewSetupCongratulations) base.View; }
        }

        #region UiInterface.IView implementation

        /// <summary>
        /// Any parameters are ignored.
        /// </summary>
        public void Show (params object[] parameters)
        {
            View.OnShow();
        }

        #endregion
    }
}
