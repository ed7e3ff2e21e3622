using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.PushButtonCore;

namespace FastFotoMac
{
	public static class MacLaunchUtility
	{
		/// <summary>
		/// A press of the scanner's button scans when the button is bound to this program, and
		/// otherwise launches the program it is bound to.
		/// </summary>
		public static void OnPushButtonPress()
		{
			Log.Debug("push_button", "OnPushButtonPress: bound to {0}", ConfigManager.bindedPushButtonProgram);
			if (ConfigManager.bindedPushButtonProgram == PushButtonProgram.MivolixFastFoto || ConfigManager.bindedPushButtonProgram == PushButtonProgram.none)
			{
				LaunchUtility.StartScan();
			}
			else
			{
				InstallationUtility.LaunchProgram(ConfigManager.bindedPushButtonProgram);
			}
		}
	}
}
