using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FastFotoCore.Config;
using FastFotoCore.Dropbox.Base;
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.ErrorMessageDialog.Enum;
using FastFotoCore.Localization;
using FastFotoCore.Notifications;
using FastFotoCore.ScanJob;
using FastFotoCore.Utils;

namespace FastFotoCore.Dropbox {
	public static class DropboxManager {

		public static event Action<int> eventOnCopyingProgress = (i) => { };
		public static event Action eventOnCopyingComplete = () => { };

		private static bool _isCancelCopying;

		private static DropboxEnvironment _dropboxEnvironment;
		private static INotificationProvider _notificationProvider;

		private static DropboxConfigurator _dropboxConfigurator;

		public static DropboxEnvironment dropboxEnvironment {
			get { return _dropboxEnvironment; }
		}

		public static DropboxConfigurator dropboxConfigurator {
			get {
				if (_dropboxConfigurator == null)
					_dropboxConfigurator = new DropboxConfigurator ();

				return _dropboxConfigurator;
			}
		}

		public static void Init (DropboxEnvironment dropboxEnvironment, INotificationProvider notificationProvider) {
			_dropboxEnvironment = dropboxEnvironment;
			_notificationProvider = notificationProvider;

			CheckDropboxState ();

			ScanJob.ScanJob.scanJobDoneEvent += (photosPaths) => {
				if (ConfigManager.shouldImportAutomaticallyDropbox) {
					TrySyncWithDropbox (photosPaths);
				}
			};
		}

		public static bool TrySyncWithDropbox (IEnumerable<string> scannedFotoPaths, bool isAutomaticUploading = true, bool shouldCopyFolderHierarchy = true) {
			bool result = false;

			Log.Debug ("dropbox_manager", "Start sync with dropbox");

			_isCancelCopying = false;

			CheckDropboxState ();

			if (ConfigManager.isDropboxConfigured) {
				string[] pathsToPhotosSorted;
				if (isAutomaticUploading) {
					pathsToPhotosSorted = scannedFotoPaths.Where ((xPath) => {
						bool result2 = false;

						if (ConfigManager.shouldDropboxSynchronizeBacksides)
							result2 |= FileUtility.IsPhotoBackside (xPath);
						if (ConfigManager.shouldDropboxSynchronizeEnchancement)
							result2 |= FileUtility.IsPhotoEnhanced (xPath);
						if (ConfigManager.shouldDropboxSynchronizeOriginal)
							result2 |= FileUtility.IsPhotoOriginal (xPath);

						return result2;
					}).ToArray ();
				} else {
					pathsToPhotosSorted = scannedFotoPaths.ToArray ();
				}

				dropboxConfigurator.SetManuallyCopyingFiles (pathsToPhotosSorted);

				Thread copyThread = new Thread (() => {
					CopyToDropboxFolder (pathsToPhotosSorted, isAutomaticUploading, shouldCopyFolderHierarchy);
				});

				copyThread.Start ();

				result = true;
			}

			return result;
		}

		public static void CancelCopying () {
			_isCancelCopying = true;
		}

		public static void CheckDropboxState () {
			if (ConfigManager.isDropboxConfigured) {
				if (!_dropboxEnvironment.isAccountLinked || !_dropboxEnvironment.isDropboxInstalled) {
					Log.Debug ("dropbox_manager", "Drop box state is reset. isAccountLinked : {0}. isDropboxInstalled : {1}", _dropboxEnvironment.isAccountLinked, _dropboxEnvironment.isDropboxInstalled);

					ConfigManager.isDropboxConfigured = false;
					ConfigManager.shouldDropboxSynchronizeOriginal = false;
					ConfigManager.shouldDropboxSynchronizeEnchancement = true;
				}
			}
		}

		public static void ShowNotificationDropbox (int copiedPhotosCount) {
			ShowNotificationDropbox (copiedPhotosCount, _dropboxEnvironment.pathToDropboxFolder);
		}

		private static void CopyToDropboxFolder (string[] sincFiles, bool isAutomaticUploading, bool shouldCopyFolderHierarchy) {
			Log.Debug ("dropbox_manager", "Copy to dropbox folder. Foto count : {0}", sincFiles.Length);

			Thread.Sleep (500);

			int photoCopiedCount = 0;

			string pathToCopiedPhoto = string.Empty;

			bool isNotEnougthSpaceExceptionOccured = false;

			if (ShouldSynchronize (sincFiles)) {
				foreach (var sincFile in sincFiles) {
					FileInfo sourceFileInfo = null;
					try {
						sourceFileInfo = new FileInfo (sincFile);
						string rootPathParent = new DirectoryInfo (ConfigManager.rootPathToSavePhoto).Parent.FullName;
						char dSeparator = '\\';
						#if !(WINDOWS || WINDOWS_PHONE || WINDOWS_UWP)
						dSeparator = '/';
						#endif
						var pathDeltaArray = sourceFileInfo.DirectoryName.Replace (rootPathParent, string.Empty).Split (dSeparator);
						var sourceFileName = Path.GetFileNameWithoutExtension (sincFile);
						var ext = sourceFileInfo.Extension;

						pathToCopiedPhoto = _dropboxEnvironment.pathToDropboxFolder;
						if (shouldCopyFolderHierarchy) {
							for (int i = 0; i < pathDeltaArray.Length; i++) {
								pathToCopiedPhoto = Path.Combine (pathToCopiedPhoto, pathDeltaArray[i]);
							}
						} else {
							pathToCopiedPhoto = Path.Combine (pathToCopiedPhoto, sourceFileInfo.Directory.Name == sourceFileInfo.Directory.Root.Name ? string.Empty : sourceFileInfo.Directory.Name);
						}

						string dest = Path.Combine (pathToCopiedPhoto, sourceFileName + ext);

						if (!Directory.Exists (pathToCopiedPhoto)) {
							Directory.CreateDirectory (pathToCopiedPhoto);
						}

						int count = 1;

						while (File.Exists (dest)) {
							string tempFileName = $"{sourceFileName}({count++})";
							dest = Path.Combine (pathToCopiedPhoto, tempFileName + ext);
						}

						if (File.Exists (sincFile)) {
							File.Copy (sincFile, dest);

							photoCopiedCount++;
						}

						if (eventOnCopyingProgress != null) {
							eventOnCopyingProgress (photoCopiedCount);
						}

						if (_isCancelCopying)
							break;
					}
					catch (Exception e) {
						Log.Error (e, "Cant Copy Foto to dropbox - {0} {1} HResult : {2}", sourceFileInfo?.Name, e.Message, e.HResult);
						if (ErrorMessageDialog.ErrorMessageDialog.notEnoughSpaceExceptionHResults.Contains (e.HResult)) {
							ErrorMessageDialog.ErrorMessageDialog.Show (LocalizationManager.GetLocalizedString ("dropbox_not_enough_space_on_disk"), ErrorMessageButton.Ok);
							break;
						}
					}
				}
			}

			if (eventOnCopyingComplete != null) {
				eventOnCopyingComplete ();
			}

			if (isAutomaticUploading && photoCopiedCount > 0) {
				Log.Debug ("dropbox_manager", "Show notification. Copy count : {0}", photoCopiedCount);
				ShowNotificationDropbox (photoCopiedCount, pathToCopiedPhoto);
			}
		}

		private static bool ShouldSynchronize (string[] files) {
			return _dropboxEnvironment.isDropboxInstalled
				&& _dropboxEnvironment.isAccountLinked
				&& files.Length > 0
				&& !files[0].Contains (_dropboxEnvironment.pathToDropboxFolder);
		}

		private static void ShowNotificationDropbox (int copiedPhotosCount, string pathToDropboxFolder) {
			_notificationProvider.ShowNotificationDropbox (copiedPhotosCount, pathToDropboxFolder);
		}
	}
}
