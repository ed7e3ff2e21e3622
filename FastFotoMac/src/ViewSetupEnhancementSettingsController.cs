/*
 * Controller that exposes the enhancement settings view to the UI manager under the name given in
 * AttView. Its Show call forwards to the view's OnShow, which refreshes the controls from the
 * current configuration.
 */
using FastFotoCore.Ui;
using Foundation;
using AppKit;
using UiInterface = FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
    [AttView("setup_enhancement_settings")]
    [Register ("ViewSetupEnhancementSettingsController")]
    public partial class ViewSetupEnhancementSettingsController : NSViewController, UiInterface.IView
    {
        #region Constructors
        
        // Called when created from unmanaged code
        public ViewSetupEnhancementSettingsController (System.IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ViewSetupEnhancementSettingsController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        /// <summary>
        /// Loads the nib named ViewSetupEnhancementSettings from the main bundle.
        /// </summary>
        public ViewSetupEnhancementSettingsController() : base("ViewSetupEnhancementSettings", NSBundle.MainBundle)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion

        /// <summary>
        /// The cast requires the nib's root view to be a ViewSetupEnhancementSettings.
        /// </summary>
        public new ViewSetupEnhancementSettings View
        {
            get { return (ViewSetupEnhancementSettings) base.View; }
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
