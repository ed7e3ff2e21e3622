/*
 * Supplies the Mac values for the shared Dropbox environment: the user's home folder as the only
 * folder to search for configuration, ".dropbox" as the configuration folder name, and the Dropbox
 * application bundle under /Applications as the program path.
 */
using FastFotoCore.Dropbox.Base;
using System;
using System.IO;
using FastFotoCore.Ui;

namespace FastFotoMac
{
    /// <summary>
    /// Dropbox environment for Mac OS
    /// </summary>
    public class DropboxEnvironmentMac : DropboxEnvironment
    {
        protected override string[] _dropBoxConfigFolders
        {
            get
            {
                string[] folders =
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
                };
                return folders;
            }
        }

        public override string pathToDropboxExe
        {
            get
            {
                return Path.Combine("/Applications", "Dropbox.app");
            }
        }

        protected override string _configDropboxParentFolder
        {
            get { return ".dropbox"; }
        }
    }
}
