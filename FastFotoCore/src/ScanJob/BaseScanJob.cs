/*
 * Base for scan jobs. It exposes cancel, progress and communication-error events over protected
 * delegate fields that subclasses invoke directly, and it holds the current job in a static
 * property. InitScanJob replaces that job with a new ScanJob, and FinScanJob runs its Cleanup and
 * clears it. As a result currentScanJob is null before the first InitScanJob and after FinScanJob.
 */
using System;

namespace FastFotoCore.ScanJob
{
    public abstract class BaseScanJob
    {
        protected Action _eventOnScanningCancel = () => { };
        protected Action _eventOnEnhancementCancel = () => { };
        /// <summary>
        /// Unlike the other event fields it has no empty default, so it stays null until a handler
        /// is added.
        /// </summary>
        protected Action<string> _eventOnScanUpdate;
        protected Action _eventOnComminucationError = () => { };
        protected bool _isCancellingEnhancements;

        protected BaseScanJob()
        {
        }

        public event System.Action eventOnScanningCancel
        {
            add
            {
                _eventOnScanningCancel += value;
            }
            remove
            {
                _eventOnScanningCancel -= value;
            }
        }

        public event System.Action eventOnEnhancementCancel
        {
            add
            {
                _eventOnEnhancementCancel += value;
            }
            remove
            {
                _eventOnEnhancementCancel -= value;
            }
        }

        public event Action<string> eventOnScanUpdate
        {
            add
            {
                _eventOnScanUpdate += value;
            }
            remove
            {
                _eventOnScanUpdate -= value;
            }
        }

        public event System.Action eventOnComminucationError
        {
            add
            {
                _eventOnComminucationError += value;
            }
            remove
            {
                _eventOnComminucationError -= value;
            }
        }

        /// <summary>
        /// Read-only view of a flag that subclasses set. DelegateWindowScanClosing reads it so that
        /// it does not offer the enhancement cancel dialog a second time.
        /// </summary>
        public bool isCancellingEnhancements
        {
            get
            {
                return _isCancellingEnhancements;
            }
        }

        public static IScanJob currentScanJob { get; protected set; }

        public static void InitScanJob()
        {
            currentScanJob = new ScanJob();
        }

        public static void FinScanJob()
        {
            currentScanJob?.Cleanup();
            currentScanJob = null;
        }
    }
}
