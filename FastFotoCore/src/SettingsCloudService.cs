/*
 * Base for per-service sync flags that snapshots the four values at construction, so
 * RestoreSettings can undo later edits made through the properties.
 */
namespace FastFotoCore {
    public abstract class SettingsCloudService {
        public abstract bool shouldSyncEnhanced { get; set; }

        public abstract bool shouldSyncOriginal { get; set; }

        public abstract bool shouldSyncBacksides { get; set; }

        public abstract bool shouldSyncAutomatically { get; set; }


        /// <summary>
        /// Reads the abstract properties from the base constructor, so an override's getter runs
        /// before the derived constructor body and must not rely on fields that body sets.
        /// </summary>
        protected SettingsCloudService ( ) {
            _backupShouldSyncEnhanced = shouldSyncEnhanced;
            _backupShouldSyncOriginal = shouldSyncOriginal;
            _backupShouldSyncBacksides = shouldSyncBacksides;
            _backupShouldSyncAutomatically = shouldSyncAutomatically;
        }


        /// <summary>
        /// False only when automatic sync is on and none of enhanced, original or backsides is
        /// chosen; for example, automatic true with all three false gives false.
        /// </summary>
        public bool canSaveSettings
            => !shouldSyncAutomatically ||
               shouldSyncEnhanced ||
               shouldSyncOriginal ||
               shouldSyncBacksides;

        /// <summary>
        /// Writes back the values captured at construction, which passes them through the
        /// overriding setters into storage.
        /// </summary>
        public void RestoreSettings ( ) {
            shouldSyncEnhanced = _backupShouldSyncEnhanced;
            shouldSyncOriginal = _backupShouldSyncOriginal;
            shouldSyncBacksides = _backupShouldSyncBacksides;
            shouldSyncAutomatically = _backupShouldSyncAutomatically;
        }


        private bool _backupShouldSyncEnhanced;

        private bool _backupShouldSyncOriginal;

        private bool _backupShouldSyncBacksides;

        private bool _backupShouldSyncAutomatically;
    }
}
