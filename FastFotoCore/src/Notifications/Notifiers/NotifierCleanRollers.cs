/*
 * Polls a shared scanned-photos counter every ten seconds on a thread-pool thread and, once the
 * counter reaches the threshold, resets it and asks the provider for its dedicated clean-rollers
 * notification.
 */
using System.Timers;
using FastFotoCore.Config;

namespace FastFotoCore.Notifications.Notifiers
{
    public class NotifierCleanRollers : NotifierBase
    {
        /// <summary>
        /// The amount of scanned photos after which clean rollers notification will be shown.
        /// </summary>
        private const int _dangerousScannedPhotosCount = 300;

        public NotifierCleanRollers(INotificationProvider notificationProvider) : base(notificationProvider)
        {
            var timer = new Timer(10 * 1000); //10 sec
            timer.Elapsed += TimerOnElapsed;
            timer.Start();
        }

        protected override void Notify()
        {
            // Uses the provider's own call instead of the base title and message.
            _notificationProvider.ShowNotificationCleanRollers();
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (ConfigManager.scannedPhotosCount >= _dangerousScannedPhotosCount)
            {
                // Reset before notifying, so the next notice needs another 300 scans counted from
                // here.
                ConfigManager.scannedPhotosCount = 0;
                Notify();
            }
        }
    }
}
