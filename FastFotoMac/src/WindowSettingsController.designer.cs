namespace FastFotoMac
{
	partial class WindowSettingsController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
