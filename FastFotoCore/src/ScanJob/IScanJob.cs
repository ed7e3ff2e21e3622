/*
 * Contract for a scan job: setup attempt, start, finish, cancelling scanning or enhancement,
 * cleanup and end, plus events for cancellations, progress text and communication errors.
 */
using System;

namespace FastFotoCore.ScanJob {
    public interface IScanJob {
        void   Cleanup           ( );

        void   StartScanning     ( );

        bool   TrySetup          ( );

        void   FinishScanning    ( );

        void   CancelEnhancement ( );

        void   CancelScanning    ( );

        void   End               ( );


        bool isCancellingEnhancements { get; }
        #region EventHandler for Cancel
        event Action           eventOnScanningCancel;
        event Action           eventOnEnhancementCancel;
        #endregion


        #region EventHandler for communication error
        event Action <string>  eventOnScanUpdate;

        event Action           eventOnComminucationError;
        #endregion
    }
}
