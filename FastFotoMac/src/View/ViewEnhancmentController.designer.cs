using Foundation;

namespace FastFotoMac.View
{
	[Register ("ViewEnhancmentController")]
	partial class ViewEnhancmentController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
