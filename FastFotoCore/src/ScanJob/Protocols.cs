/*
 * Defines the data that passes through TransportMessage, which pairs an object payload with a
 * message number and refuses a non-null payload whose type is not serializable. The payloads are
 * empty marker structs (Ping, Pong, CancelScan), an error with a TWAIN status code and extra text,
 * a scan count, a per-frame scan update, and a TWAIN request and response that carry the TWAIN DG,
 * DAT and MSG values with two strings. Error names the status codes that ErrorMessage can carry
 * besides scanner faults.
 */
using System;

using TWAINWorkingGroup;
using TWAINWorkingGroupToolkit;

namespace FastFotoCore.ScanJob
{
    namespace Protocols
    {
        /// <summary>
        /// Every message type here is marked [Serializable] because TransportMessage carries them
        /// as object and rejects types that are not.
        /// </summary>
        [Serializable]
        public struct TransportMessage
        {
            public int messageNumber;
            public object message;
            public TransportMessage(object message, int messageNumber)
            {
                // A null message passes this check (the nullable comparison is false). Only a
                // non-null, non-serializable type throws.
                if (!(message == null ? default(bool?) : message.GetType().IsSerializable) == true)
                {
                    // Reached only for a non-null message, so GetType is safe here; the struct is
                    // never built around such a payload.
                    throw new System.Runtime.Serialization.SerializationException(string.Format("message type \"{0}\" must be serializable", message.GetType()));
                }

                this.message = message;
                this.messageNumber = messageNumber;
            }
        }

        [Serializable]
        public struct Ping
        {
        }

        [Serializable]
        public struct Pong
        {
        }

        [Serializable]
        public struct CancelScan
        {
        }

        /// <summary>
        /// ErrorMessage codes that are not scanner faults.
        /// </summary>
        public static class Error
        {
            public const TWAIN.STS Success = TWAIN.STS.SUCCESS;
            public const TWAIN.STS CancelScanning = TWAIN.STS.CANCEL;
            /// <summary>
            /// Made by casting -1 to TWAIN.STS, not taken from a named TWAIN status.
            /// </summary>
            public const TWAIN.STS ScanServiceManyMessageRetry = (TWAIN.STS)(-1);
        }

        [Serializable]
        public struct ErrorMessage
        {
            public TWAIN.STS errorCode;
            public string additionalInfo;
        }

        [Serializable]
        public struct ScanDone
        {
            public int scannedCount;
		}

        [Serializable]
        public struct ScanUpdate
        {
            public string pathToScannedFoto;
            public int pageNumber;
            public int frameNumber;
        }

        [Serializable]
        public struct TwainRequest
        {
            public TWAIN.DG dg;
            public TWAIN.DAT dat;
            public TWAIN.MSG msg;
            public string sz_memRef;
            public string sz_status;
        }

        [Serializable]
        public struct TwainResponse
        {
            public TWAIN.DG dg;
            public TWAIN.DAT dat;
            public TWAIN.MSG msg;
            /// <summary>
            /// The status uses the toolkit's STS type, while ErrorMessage uses TWAIN.STS.
            /// </summary>
            public TWAINCSToolkit.STS sts;
            public string sz_memRef;
            public string sz_status;
        }
    }
}
