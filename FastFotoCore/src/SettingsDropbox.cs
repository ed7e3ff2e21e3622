/*
 * Binds the four sync flags of the base class to the Dropbox entries of ConfigManager, so every
 * read and write goes straight to the shared configuration. The base constructor's snapshot
 * therefore captures the configured values as they stand when an instance is created.
 */
using FastFotoCore.Config;

namespace FastFotoCore {
    public sealed class SettingsDropbox : SettingsCloudService {
        public SettingsDropbox ( ) {}


        /// <summary>
        /// Maps to the automatic import setting, which canSaveSettings checks against the three
        /// content flags.
        /// </summary>
        public override bool shouldSyncAutomatically {
            get {
                return ConfigManager.shouldImportAutomaticallyDropbox;
            }
            set {
                ConfigManager.shouldImportAutomaticallyDropbox = value;
            }
        }

        public override bool shouldSyncOriginal {
            get {
                return ConfigManager.shouldDropboxSynchronizeOriginal;
            }
            set {
                ConfigManager.shouldDropboxSynchronizeOriginal = value;
            }
        }

        public override bool shouldSyncEnhanced {
            get {
                return ConfigManager.shouldDropboxSynchronizeEnchancement;
            }
            set {
                ConfigManager.shouldDropboxSynchronizeEnchancement = value;
            }
        }

        /// <summary>
        /// Backsides is one of the three content flags that can satisfy canSaveSettings when
        /// automatic import is on.
        /// </summary>
        public override bool shouldSyncBacksides {
            get {
                return ConfigManager.shouldDropboxSynchronizeBacksides;
            }
            set {
                ConfigManager.shouldDropboxSynchronizeBacksides = value;
            }
        }
    }
}
