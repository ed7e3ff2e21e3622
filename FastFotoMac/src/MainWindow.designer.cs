using Foundation;

namespace FastFotoMac
{
	[Register ("MainWindow")]
	partial class MainWindow
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
