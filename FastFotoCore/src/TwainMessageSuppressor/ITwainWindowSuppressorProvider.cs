/*
 * Holds a suppression flag and a callback, both settable by the core.
 */
using System;

namespace FastFotoCore.TwainMessageSuppressor {
    public interface ITwainWindowSuppressorProvider {
        Action onWindowSupressed { get; set; }

        bool   shouldSuppress    { get; set; }
    }
}
