/*
 * Periodic notifier that shows a localized document-capture message while that program is not
 * installed and at least two weeks have passed since installation; the base class then repeats it
 * every 10 weeks.
 */
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore.PushButtonCore;

namespace FastFotoCore.Notifications.Notifiers
{
    public class NotifierDocumentCapture : NotifierPeriodic
    {
        private const int _weeksCountBeforeFirstNotification = 2; //2 weeks

        public NotifierDocumentCapture(INotificationProvider notificationProvider) : base(notificationProvider)
        {
        }

        protected override string GetNotificationMessage()
        {
            return LocalizationManager.GetLocalizedString("notification_document_capture_pro_mac");
        }

        protected override int GetPeriodLengthInWeeks()
        {
            return 10; //2.5 months
        }

        protected override bool GetIsMainConditionSatisfied()
        {
            var isDcpInstalled = InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixDocumentCapturePro);
            // The first eligible moment is installation time plus 2 × 7 = 14 days, and CompareTo
            // >= 0 makes that exact instant count: installed on day 0 means eligible from day 14
            // on.
            var isItTimeToNotify = System.DateTime.Now.CompareTo(ConfigManager.installationTime.AddDays(_weeksCountBeforeFirstNotification * _daysInWeek)) >= 0;
            var shouldShow = !isDcpInstalled && isItTimeToNotify;
            Log.Debug("notifications", "Is DocumentCapture Installed? {0}. Time now: {1}; date notification 'DocumentCapture' must be shown for the first time: {2}. ShouldShow = {3}.",
                isDcpInstalled, System.DateTime.Now, ConfigManager.installationTime.AddDays(_weeksCountBeforeFirstNotification * _daysInWeek), shouldShow);
            return shouldShow;
        }
    }
}
