/*
 * Installs an Apple Event handler that reports whether the app was started by a push-button press,
 * and routes later presses to the main thread. SubscribePushButton resets the two static flags,
 * registers the handler for one event class and ID, and reads _isPushButton when it returns;
 * HandleCallback writes those same flags. A call that arrives while _isWaitingForCallback is still
 * true only records the result, while a later call with a press also dispatches
 * MacLaunchUtility.OnPushButtonPress.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using FastFotoCore.PushButtonCore;
using FastFotoCore;

namespace FastFotoMac
{
    public class EventManager
    {
        public const string kApplicationIDFastFoto = "com.mivolix.FastFoto";
        private const uint _kEventClassFastFoto = 1179017584;
        private const uint _kEventIDStartJob = 1400130146;


        /// <summary>
        /// Kept in a static field so the handler object registered with the Apple Event manager
        /// stays referenced after SubscribePushButton returns.
        /// </summary>
        private static EventHandler _handler;

        private static bool _isWaitingForCallback = true;
        private static bool _isPushButton = false;

        public static void SubscribePushButton(out bool wasLaunchByPushButton)
        {
            _isPushButton = false;
            _isWaitingForCallback = true;
            GC.KeepAlive(_handler);
            _handler = new EventHandler();
            NSAppleEventManager man = NSAppleEventManager.SharedAppleEventManager;
            Selector selector = new Selector("myDidReceiveStartJobEvent:withReplyEvent:");
            man.SetEventHandler(_handler, selector, (AEEventClass)_kEventClassFastFoto, (AEEventID)_kEventIDStartJob);

            for (int i = 0; _isWaitingForCallback && i < 200; i++)
            {

            }
            _isWaitingForCallback = false;
            wasLaunchByPushButton = _isPushButton;
        }

        /// <summary>
        /// A call from the supported scanner after the startup wait has ended dispatches a press
        /// to the main thread.
        /// </summary>
        public static void HandleCallback(bool isButtonPushed)
        {
            Log.Debug("push_button", "push button press isButtonPushed {0} isWaitingForCallback: {1}", isButtonPushed, _isWaitingForCallback);

            if (!_isWaitingForCallback && isButtonPushed)
            {
                NSApplication.SharedApplication.BeginInvokeOnMainThread(MacLaunchUtility.OnPushButtonPress);
            }

            _isPushButton = isButtonPushed;
            _isWaitingForCallback = false;
        }
    }
}
