/*
 * Static front for a platform-specific window suppressor. Init stores the provider and forwards
 * its suppression event to onWindowSuppressed, and shouldSuppress passes a flag through to that
 * provider.
 */
using System;

namespace FastFotoCore.TwainMessageSuppressor
{
    public class TwainWindowSuppressor
    {
        public static Action onWindowSuppressed;
        private static ITwainWindowSuppressorProvider _suppressorProvider;

        public static bool shouldSuppress
        {
            // Before Init there is no provider, so the value is dropped and an error is logged.
            set
            {
                if(_suppressorProvider != null)
                {
                    _suppressorProvider.shouldSuppress = value;
                }
                else
                {
                    Log.Error(Log.Service.twain_window_suppressor, "SuppressorProvider should be not null, init first");
                }
            }
        }

        public static void Init(ITwainWindowSuppressorProvider suppressorProvider)
        {
            _suppressorProvider = suppressorProvider;
            _suppressorProvider.onWindowSupressed += OnWindowSupressed;
        }

        private static void OnWindowSupressed()
        {
            if(onWindowSuppressed != null)
            {
                onWindowSuppressed();
            }
        }
    }
}
