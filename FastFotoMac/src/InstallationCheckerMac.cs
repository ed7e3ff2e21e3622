/*
 * Reports a program as installed when a directory exists at the given default path, and returns
 * that path through the out parameter, or an empty string otherwise.
 */
using System.IO;

namespace FastFotoMac
{
	public class InstallationCheckerMac
	{
		public InstallationCheckerMac()
		{
		}

		public bool CheckIsProgramInstalled(string bundleId, string defaultPath)
		{		
			string path;
			return CheckIsProgramInstalled(bundleId, defaultPath, out path);
		}

		public bool CheckIsProgramInstalled(string bundleId, string defaultPath, out string path)
		{
			path = string.Empty;
			var doesExist = false;
			if (Directory.Exists(defaultPath))
			{
				doesExist = true;
				path = defaultPath;
			}
			return doesExist;
		}
	}
}
