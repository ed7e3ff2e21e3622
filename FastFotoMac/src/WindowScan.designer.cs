namespace FastFotoMac
{
	partial class WindowScan
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class WindowScanController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
