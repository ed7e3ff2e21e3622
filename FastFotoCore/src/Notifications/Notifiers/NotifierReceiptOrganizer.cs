/*
 * Periodic notifier with a localized receipt-organizer message and a 15-week (105-day) period; its
 * main condition returns false, so the base check never shows it.
 */
using FastFotoCore.Localization;

namespace FastFotoCore.Notifications.Notifiers
{
    public class NotifierReceiptOrganizer : NotifierPeriodic
    {
        private const int _weeksCountBeforeFirstNotification = 4; //4 weeks

        public NotifierReceiptOrganizer(INotificationProvider notificationProvider) : base(notificationProvider)
        {
        }

        protected override string GetNotificationMessage()
        {
            return LocalizationManager.GetLocalizedString("notification_receipt_organizer");
        }

        protected override int GetPeriodLengthInWeeks()
        {
            return 15; //100 days = ~15 week
        }

        protected override bool GetIsMainConditionSatisfied()
        {
            return false;
        }
    }
}
