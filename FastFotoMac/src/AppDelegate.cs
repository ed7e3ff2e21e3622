using Foundation;
using AppKit;
using FastFotoCore.Config;
using FastFotoCore.Ui;

namespace FastFotoMac
{
	[Register ("AppDelegate")]
	public partial class AppDelegate : NSApplicationDelegate
	{
        FastFotoService service = new FastFotoService();

        public AppDelegate()
		{
		}

	    public override void WillFinishLaunching(NSNotification notification)
        {
            // ToString throws if the bundle lacks this key, aborting launch before the service
            // starts.
            string version = NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleShortVersionString").ToString();
            FastFotoCore.Log.Debug("version", "Current version: {0}", version);

            service.Init();
        }

        /// <summary>
        /// Until setup has been completed the setup wizard shows; afterwards the tray icon, and
        /// then a scan when the push button launched the app, or else the main window.
        /// </summary>
        public override void DidFinishLaunching(NSNotification notification)
        {
            bool wasLaunchByPushButton;
            EventManager.SubscribePushButton(out wasLaunchByPushButton);
            if (!ConfigManager.isConfigurationCompleted)
            {
                UiManager.instance.ShowView("detect_scanner", "window_setup");
                UiManager.instance.ShowWindow("window_setup");
                return;
            }
            TrayIcon.Show();
            if (wasLaunchByPushButton)
                MacLaunchUtility.OnPushButtonPress();
            else
                UiManager.instance.ShowWindow("window_main");
        }
        
        /// <summary>
        /// Destroy runs only on a normal quit; a crash or forced kill skips it.
        /// </summary>
        public override void WillTerminate(NSNotification notification)
        {
            service.Destroy();
        }

        void ReleaseDesignerOutlets()
		{
		}
	}
}
