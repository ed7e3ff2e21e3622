/*
 * Creates one instance of each listed notifier type, passing the shared provider to its
 * constructor, and does so only on the first call; the instances are not kept, since each
 * constructor starts its own timer.
 */
using FastFotoCore.Notifications.Notifiers;

namespace FastFotoCore.Notifications
{
    public static class NotifierFactory
    {
        public static void TryInit(INotificationProvider notificationProvider)
        {
            if (!_isInitialized)
            {
                foreach (var notifierType in _notifiersTypes)
                {
                    System.Activator.CreateInstance(notifierType, notificationProvider);
                }
                _isInitialized = true;
            }
        }

        private static bool _isInitialized = false;

        private static System.Type[] _notifiersTypes =
        {
            typeof(NotifierCleanRollers), typeof(NotifierReceiptOrganizer), typeof(NotifierDocumentCapture)
        };
    }
}
