using Foundation;
using AppKit;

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
