/*
 * Starts the Mac app: initializes AppKit, then runs its blocking event loop.
 */
using AppKit;
using Foundation;
using FastFotoCore;

namespace FastFotoMac
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();
            NSApplication.Main(args);
        }
    }
}
