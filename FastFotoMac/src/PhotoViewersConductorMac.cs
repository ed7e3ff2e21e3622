/*
 * Opens the saved-photo folder in a chosen macOS viewer and keeps the configured viewer valid. A
 * fixed table maps each viewer name to a bundle identifier and an expected install path.
 * Installation is judged by checking that path, with a second location tried for Photos. The
 * current viewer is read from and written to ConfigManager; setting a viewer is ignored unless it
 * is in the table and installed, and reading falls back to the default when the stored one is not
 * installed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FastFotoCore;
using FastFotoCore.Config;

namespace FastFotoMac
{
	public class PhotoViewersConductorMac : PhotoViewersConductor
	{
		private InstallationCheckerMac _installationChecker = new InstallationCheckerMac();

		public PhotoViewersConductorMac()
		{
		}

		protected override void DoLaunchPhotoViewer()
		{
			DoLaunchPhotoViewer(ConfigManager.currentPhotoViewer);
		}

		protected override void DoLaunchPhotoViewer(string photoViewerName)
		{
			var bundleId = _dictViewersInfo[photoViewerName].bundleId;
			// Runs "open -b <bundleId> '<path>'", putting the save path in single quotes after
			// doubling each backslash and turning each single quote into the '\'' sequence, so a
			// folder named Tom's becomes 'Tom'\''s'.
			using (var process = Process.Start(new ProcessStartInfo("open", string.Format("-b {0} '{1}'", bundleId, ConfigManager.actualPathToSavePhoto.Replace("\\", "\\\\").Replace("'", "'\\''")))))
			{
			}
		}

		protected override Boolean DoIsViewerInstalled(string viewerName)
		{
			if (viewerName == "Photos")
			{
				var isViewerInstalled = _installationChecker.CheckIsProgramInstalled(_dictViewersInfo[viewerName].bundleId, _dictViewersInfo[viewerName].defaultPath);
				if (isViewerInstalled)
				{
					//the viewer is installed in the expected path
					return true;
				}
				else
				{
					// Photos may live under /System instead, so a miss at /Applications/Photos.app
					// retries /System/Applications/Photos.app.
					var alternatePath = "/System" + _dictViewersInfo[viewerName].defaultPath;
					return _installationChecker.CheckIsProgramInstalled(_dictViewersInfo[viewerName].bundleId, alternatePath);
				}
			}
			else
			{
				return _installationChecker.CheckIsProgramInstalled(_dictViewersInfo[viewerName].bundleId, _dictViewersInfo[viewerName].defaultPath);
			}
		}

		protected override void DoSetCurrentViewer(string viewerName)
		{
			// Unknown names and viewers that are not installed leave the stored viewer unchanged
			// without any error.
			if (_dictViewersInfo.ContainsKey(viewerName))
			{
				if (DoIsViewerInstalled(viewerName))
				{
					ConfigManager.currentPhotoViewer = viewerName;
				}
			}
		}

		protected override String DoGetCurrentViewerName()
		{
			// Overwrites the stored viewer with the default when the stored one is not installed,
			// so later reads return a usable name.
			if (!DoIsViewerInstalled(ConfigManager.currentPhotoViewer))
			{
				// return the original
				ConfigManager.currentPhotoViewer = DoGetDefaultViewerName();
			}
			return ConfigManager.currentPhotoViewer;
		}

		protected override String DoGetDefaultViewerName()
		{
			return "Finder"; // we always have that one.
		}

		private class PhotoViewerInfo
		{
			public PhotoViewerInfo(String name, string bundleId, string defaultPath)
			{
				this.name = name;
				this.defaultPath = defaultPath;
				this.bundleId = bundleId;
			}

			public string name { get; private set; }
			public string bundleId { get; private set; }
			public string defaultPath { get; private set; }
		};

		/// <summary>
		/// Keys must match the names passed to the methods above, which index this table directly.
		/// </summary>
		private Dictionary<String, PhotoViewerInfo> _dictViewersInfo = new Dictionary<string, PhotoViewerInfo>{
			{"Finder",	new PhotoViewerInfo("Finder", "com.apple.Finder", "/System/Library/CoreServices/Finder.app") },
			{"Preview",	new PhotoViewerInfo("Preview", "com.apple.Preview", "/Applications/Preview.app") },
			{"Photos",	new PhotoViewerInfo("Photos", "com.apple.Photos", "/Applications/Photos.app") },
			{"iPhoto",	new PhotoViewerInfo("iPhoto", "com.apple.iPhoto", "/Applications/iPhoto.app") },
		};
	}
}
