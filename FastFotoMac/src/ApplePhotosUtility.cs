/*
 * Imports finished scan images into Apple Photos, or into iPhoto when Photos is absent, by
 * building and running an AppleScript. Init hooks AddImagesToPhotos to ScanJob.scanJobDoneEvent
 * and stores the notification provider, so it must run before any job finishes. Each import joins
 * a begin block that sets the album name, one app-specific block that imports the paths, and an
 * end block that closes the run handler and defines appWithIdExists. Script errors are logged; a
 * successful Photos import shows a notification. GetIsPhotosSetup is a separate check of Photos'
 * preferences file.
 */
using System;
using Foundation;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;

using AppKit;
using FastFotoCore;
using FastFotoCore.Ui;
using FastFotoMac;
using FastFotoCore.ScanJob;
using FastFotoCore.Config;

namespace FastFotoMac
{
	public static class ApplePhotosUtility
	{
		/// <summary>
		/// Null until Init runs; used only after a successful Photos import.
		/// </summary>
		static NotificationProviderMac _notificationProvider;
		public static void Init(NotificationProviderMac notificationProvider)
		{
			// Each call adds another subscription, so calling Init twice makes each finished job
			// import twice.
			ScanJob.scanJobDoneEvent += AddImagesToPhotos;
			_notificationProvider = notificationProvider;
		}

		/// <summary>
		/// Photos counts as set up when its sandboxed preferences plist under the user's home
		/// folder holds the default-library bookmark key; a missing or unreadable plist gives
		/// false.
		/// </summary>
		public static bool GetIsPhotosSetup()
		{
			var res = false;
			string plistFile = "Library/Containers/com.apple.Photos/Data/Library/Preferences/com.apple.Photos.plist";
			string key = "IPXDefaultLibraryURLBookmark";

			var homeDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
			var plist = NSDictionary.FromFile($"{homeDirectory}/{plistFile}");
			if (plist != null)
				res = plist.ContainsKey(new NSString(key));

			return res;
		}

		public static void AddImagesToPhotos(IList<string> pathsToPhotos)
		{
			if (ConfigManager.shouldSavePhotosToApplePhotos == false)
				return;
			// The album is named after the last segment of the save path:
			// "/Users/u/Pictures/Scans" gives "Scans", quoted as an AppleScript string literal. A
			// trailing slash gives an empty segment and so an empty name.
			var albumName = "\"" + EscapeAppleScriptString(ConfigManager.actualPathToSavePhoto.Split('/').Last()) + "\"";

			string destinationType = "";
			// Before macOS 10.11 the script searches Photos "container"s for the album instead of
			// "album"s.
			if (NSProcessInfo.ProcessInfo.OperatingSystemVersion.Major == 10 && NSProcessInfo.ProcessInfo.OperatingSystemVersion.Minor < 11)
				destinationType = "container";
			else
				destinationType = "album";

			// Each path becomes an escaped, quoted string with "/" doubled, joined by commas for
			// the {0} list slot. For example, /a/b.jpg becomes "//a//b.jpg". An empty list gives
			// an empty AppleScript list.
			string pathsStr = string.Join(",", pathsToPhotos.Select(it => "\"" + EscapeAppleScriptString(it.Replace("/", "//")) + "\""));

			string fullAScript = string.Format(_appleScriptBodyBegin, albumName);

			// Photos wins when both apps are installed; with neither, the script is emptied and
			// nothing runs or is logged.
			if (PhotoViewersConductor.IsViewerInstalled("Photos"))
				fullAScript += string.Format(_appleScriptPhotos, pathsStr, destinationType);
			else if (PhotoViewersConductor.IsViewerInstalled("iPhoto"))
				fullAScript += string.Format(_appleScriptiPhoto, pathsStr);
			else
				fullAScript = "";

			if (String.IsNullOrEmpty(fullAScript) == false)
			{
				fullAScript += _appleScriptBodyEnd;

				var appleScript = new NSAppleScript(fullAScript);
				NSDictionary dictOfScriptErrors;
				// Runs synchronously on the calling thread; the error dictionary stays null on
				// success.
				appleScript.ExecuteAndReturnError(out dictOfScriptErrors); // - NSAppleScript, Objective - C Binding

				if (dictOfScriptErrors != null)
				{
					var messageError = "";
					foreach (var it in dictOfScriptErrors)
						messageError += $"'{it.Key}':'{it.Value}'; ";
					Log.Debug("apple_photos", "ERROR apple script: {0}", messageError);
					Log.Debug("apple_photos", "scriptwas : {0}", fullAScript);
				}
				else
				{
					Log.Debug("apple_photos", "Showing notification Photos if it is installed");
					// Only Photos imports with at least one path raise a notification; iPhoto
					// imports finish silently.
					if (PhotoViewersConductor.IsViewerInstalled("Photos") && pathsToPhotos.Count() > 0)
						_notificationProvider.ShowNotificationPhotos(pathsToPhotos.Count());
				}
			}
		}

		/// <summary>
		/// Backslashes are escaped before quotes, so the backslash added for a quote is not doubled
		/// again. For example, a"b\c becomes a\"b\\c.
		/// </summary>
		static string EscapeAppleScriptString(string value)
		{
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		/// <summary>
		/// Verbatim string: doubled quotes become one quote, and {0} receives the already-quoted
		/// album name.
		/// </summary>
		static string _appleScriptBodyBegin = @"on run argv
	set PhotosAppId to ""com.apple.Photos""
	set iPhotoAppId to ""com.apple.iPhoto""
	set TestAlbumName to {0}
";

		/// <summary>
		/// Format slots: {0} is the path list and {1} is "album" or "container". Doubled braces
		/// become literal AppleScript braces. If no album matches, the error branch creates one and
		/// looks it up again.
		/// </summary>
		static string _appleScriptPhotos = @"	if appWithIdExists(PhotosAppId) then
		tell application ""Photos""
			launch
			delay 1.0
			set targetAlbum to null
			try
				set matchingAlbums to get {1}s where name is equal to TestAlbumName
				set targetAlbum to first item of matchingAlbums
			on error
				make new album named TestAlbumName
				set matchingAlbums to get {1}s where name is equal to TestAlbumName
				set targetAlbum to first item of matchingAlbums
			end try
			set argv to {{{0}}}
			set posixPaths to {{}}
			repeat with itPath in argv
				set itPosixPath to itPath as POSIX file
				copy itPosixPath to end of posixPaths
			end repeat
			import posixPaths into targetAlbum with skip check duplicates
		end tell
		return
	else
		log ""Photos app dosnt exists on this device""
	end if
";

		/// <summary>
		/// Copies each file into a mktemp directory, imports the copies with force copy, busy-waits
		/// while importing, then deletes the directory. File names are the text after the last "/".
		/// </summary>
		static string _appleScriptiPhoto = @"	if appWithIdExists(iPhotoAppId) then
		tell application ""iPhoto""
			set targetAlbum to null
			try
				set matchingAlbums to get every albums where name is equal to TestAlbumName
				set targetAlbum to first item of matchingAlbums
			on error
				new album name TestAlbumName
				set matchingAlbums to get albums where name is equal to TestAlbumName
				set targetAlbum to first item of matchingAlbums
			end try
			set argv to {{{0}}}
			set tempPath to (do shell script ""(mktemp -dt \""$0\"")"") & ""/""
			set newFiles to {{}}
			repeat with itFile in argv
				set AppleScript's text item delimiters to {{""/""}}
				set fileName to itFile's text item -1
				set AppleScript's text item delimiters to {{""""}}
				set newFile to tempPath & fileName
				do shell script ""cp "" & quoted form of (itFile as text) & "" "" & quoted form of (tempPath as text)
				copy newFile to the end of the newFiles
			end repeat
			import from newFiles to targetAlbum force copy 1
			repeat while importing
			end repeat
			do shell script ""rm -rf "" & quoted form of (tempPath as text)
		end tell
		return
	else
		log ""iPhotos app dosnt exists on this device""
	end if
";

		/// <summary>
		/// Defines appWithIdExists, which both app blocks call; it returns false when the
		/// application id cannot be resolved.
		/// </summary>
		static string _appleScriptBodyEnd = @"end run

-- Internal 
on appWithIdExists(appId)
	set appExist to false
	
	try
		get application id appId
		set appExist to true
	end try
	
	return appExist
end appWithIdExists
";
	}
}
