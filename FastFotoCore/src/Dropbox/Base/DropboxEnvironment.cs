/*
 * Detects a local Dropbox install and linked account, and reads the synced folder path from a JSON
 * config file; subclasses supply the executable path and the folders to search.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace FastFotoCore.Dropbox.Base {
	public abstract class DropboxEnvironment {
		private const string _configName = "info.json";

		private string _configPath;

		public bool isDropboxInstalled {
			get {
				return File.Exists (pathToDropboxExe)
					|| Directory.Exists (pathToDropboxExe);
			}
		}

		/// <summary>
		/// Every config folder is checked without stopping early, so when several hold the file,
		/// the last match is the one left in _configPath.
		/// </summary>
		public bool isAccountLinked {
			get {
				bool linked = false;
				foreach (string dropboxFolder in _dropBoxConfigFolders) {
					string configPath = Path.Combine (dropboxFolder, _configDropboxParentFolder, _configName);
					if (File.Exists (configPath)) {
						linked = true;
						_configPath = configPath;
					}
				}
				return linked;
			}
		}

		public string pathToDropboxFolder {
			get {
				string result = string.Empty;

				// Calling isAccountLinked here also sets _configPath before it is read; if parsing
				// fails, the result stays empty.
				if (isAccountLinked) {
					try {
						JObject jObject = JObject.Parse (File.ReadAllText (_configPath));
						result = jObject.GetValue ("personal").Value<string> ("path");
					}
					catch (Exception e) {
						Log.Error (e, "Cant parce dropbox folder");
					}
				}

				return result;
			}
		}

		public abstract string pathToDropboxExe { get; }

		protected abstract string[] _dropBoxConfigFolders { get; }

		protected abstract string _configDropboxParentFolder { get; }

	}
}
