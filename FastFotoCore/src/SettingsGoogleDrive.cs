/*
 * Binds the four sync flags of the base class to the Google Drive entries of ConfigManager, so
 * every read and write goes straight to the shared configuration. The base constructor's snapshot
 * therefore captures the configured values at the moment an instance is created.
 */
using FastFotoCore.Config;

namespace FastFotoCore {
    public sealed class SettingsGoogleDrive : SettingsCloudService {
        public SettingsGoogleDrive ( ) {}


        /// <summary>
        /// Maps to the automatic import setting, which canSaveSettings checks against the three
        /// content flags.
        /// </summary>
        public override bool shouldSyncAutomatically {
            get {
                return ConfigManager.shouldImportAutomaticallyGoogleDrive;
            }
            set {
                ConfigManager.shouldImportAutomaticallyGoogleDrive = value;
            }
        }

        public override bool shouldSyncOriginal {
            get {
                return ConfigManager.shouldGoogleDriveSynchronizeOriginal;
            }
            set {
                ConfigManager.shouldGoogleDriveSynchronizeOriginal = value;
            }
        }
        
        public override bool shouldSyncEnhanced {
            get {
                return ConfigManager.shouldGoogleDriveSynchronizeEnchancement;
            }
            set {
                ConfigManager.shouldGoogleDriveSynchronizeEnchancement = value;
            }
        }

        /// <summary>
        /// Backsides is one of the three content flags that can satisfy canSaveSettings when
        /// automatic import is on.
        /// </summary>
        public override bool shouldSyncBacksides {
            get {
                return ConfigManager.shouldGoogleDriveSynchronizeBacksides;
            }
            set {
                ConfigManager.shouldGoogleDriveSynchronizeBacksides = value;
            }
        }
    }
}
