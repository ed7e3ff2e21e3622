/*
 * Drives Dropbox setup through the UI: it checks install and link state, lists supported photo
 * files under the save root, and stores the outcome in the configuration before raising
 * eventDropboxConfigurate. StartConfigurate opens the dialog, and CheckPrevioslyScannedFoto then
 * either shows an offer to copy earlier photos or finishes setup as successful.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FastFotoCore.Config;
using FastFotoCore.Ui;
using FastFotoCore.Utils;

namespace FastFotoCore.Dropbox {
	public class DropboxConfigurator {

		public event Action eventDropboxConfigurate = () => { };

		private List<string> _fileList;

		public DropboxConfigurator () {

		}

		public List<string> fileList {
			get {
				return _fileList;
			}
		}

		public bool isCancelConfiguration { get; set; }

		public void StartConfigurate () {
			if (!DropboxManager.dropboxEnvironment.isDropboxInstalled) {
				UiManager.instance.ShowView ("dropbox_cant_detect", "window_dropbox");
				UiManager.instance.ShowWindow ("window_dropbox", UiManager.instance.GetWindow ("window_main"));
				ConfigurationComplete (false);
			} else if (!DropboxManager.dropboxEnvironment.isAccountLinked) {
				// Launching the Dropbox executable lets the user link an account, but setup is
				// still recorded as not configured for now.
				Process.Start (DropboxManager.dropboxEnvironment.pathToDropboxExe);

				ConfigurationComplete (false);
			} else {
				UiManager.instance.ShowView ("dropbox_what_foto_copy", "window_dropbox", true);
				UiManager.instance.ShowWindow ("window_dropbox", UiManager.instance.GetWindow ("window_main"));
			}
		}

		public void HideDropboxWindow () {
			UiManager.instance.HideWindow ("window_dropbox");
		}

		public void CheckPrevioslyScannedFoto () {
			_fileList = new List<string> ();

			if (Directory.Exists (ConfigManager.rootPathToSavePhoto)) {
				SearchFileInFolder (ConfigManager.rootPathToSavePhoto);
			}

			// Only the first listed file is tested: if its path already contains the Dropbox
			// folder, the whole list is taken as already synced and the copy offer is skipped.
			if (ConfigManager.shouldImportAutomaticallyDropbox
				&& _fileList.Count > 0
				&& !_fileList[0].Contains (DropboxManager.dropboxEnvironment.pathToDropboxFolder)) {
				UiManager.instance.ShowView ("dropbox_copy_foto", "window_dropbox");
			} else {
				UiManager.instance.HideWindow ("window_dropbox");

				ConfigurationComplete (true);
			}
		}

		public void ConfigurationComplete (bool isSucsess) {
			ConfigManager.isDropboxConfigured = isSucsess;

			if (eventDropboxConfigurate != null) {
				eventDropboxConfigurate ();
			}
		}

		public void SetManuallyCopyingFiles (IEnumerable<string> files) {
			_fileList = new List<string> (files);
		}

		/// <summary>
		/// Walks all subfolders and keeps files whose lower-cased extension is in the supported
		/// list, appending them to _fileList, which must already be created.
		/// </summary>
		private void SearchFileInFolder (string path) {
			IEnumerable<string> files = Directory.EnumerateFiles (path, "*.*", SearchOption.AllDirectories)
				.Where (s => ConfigConstant.supportedExtensions.Contains (Path.GetExtension (s).ToLower ()));

			foreach (string file in files) {
				_fileList.Add (file);
			}
		}
	}
}
