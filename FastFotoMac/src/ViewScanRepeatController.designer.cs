using Foundation;

namespace FastFotoMac
{
	[Register ("ViewScanRepeatController")]
	partial class ViewScanRepeatController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
