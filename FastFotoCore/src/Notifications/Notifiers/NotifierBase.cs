/*
 * Holds the notification provider given to the constructor and, unless a subclass overrides
 * Notify, shows a notification with a fixed title and the text that GetNotificationMessage
 * returns.
 */
namespace FastFotoCore.Notifications.Notifiers
{
    public abstract class NotifierBase
    {
        private string _title = "FastFoto";
        protected INotificationProvider _notificationProvider;

        protected NotifierBase(INotificationProvider notificationProvider)
        {
            _notificationProvider = notificationProvider;
        }

        protected virtual void Notify()
        {
            _notificationProvider.ShowNotification(_title, GetNotificationMessage());
        }

        protected virtual string GetNotificationMessage()
        {
            return string.Empty;
        }
    }
}
