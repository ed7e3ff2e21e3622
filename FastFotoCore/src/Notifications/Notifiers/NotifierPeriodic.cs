/*
 * Runs a check once in its constructor and then once a day. If the subclass's main condition
 * holds, it notifies when no notification of that type has been shown yet or when the period has
 * passed since the stored last-shown time. It then stores the current time under a config key for
 * that type.
 */
using FastFotoCore.Config;

namespace FastFotoCore.Notifications.Notifiers
{
    public abstract class NotifierPeriodic : NotifierBase
    {
        private System.Timers.Timer _timer;
        protected const int _daysInWeek = 7;
        private const double _millisecondsInDay = 1000 //ms
                                                  * 60 //s
                                                  * 60 //m
                                                  * 24; //h

        private const string _keyLastTime = "last_time_";

        protected NotifierPeriodic(INotificationProvider notificationProvider)
            : base(notificationProvider)
        {
            // Runs from the base constructor, so the overrides it calls run before any subclass
            // constructor body.
            TryNotify();
            _timer = new System.Timers.Timer(_millisecondsInDay);
            _timer.Elapsed += OnTimerElapsed;
            _timer.Start();
        }

        protected abstract bool GetIsMainConditionSatisfied();

        private string configKeyLastTimeShown
        {
            // GetType() gives the full runtime type name, so each subclass keeps its own
            // last-shown time.
            get { return _keyLastTime + GetType(); }
        }

        private void TryNotify()
        {
            var lastTimeShown = ConfigManager.GetLastTimeNotificationWasShown(configKeyLastTimeShown);
            if (GetIsMainConditionSatisfied())
            {
                var shouldShow = (lastTimeShown == default(System.DateTime?));
                var message = shouldShow
                    ? "Notification will be shown for the first time."
                    : string.Empty;

                if (!shouldShow)
                {
                    // Example: last shown on day 0 with a 10-week period gives a due time of day
                    // 70; from that instant on, the comparison is >= 0.
                    var timeFromLastNotification = System.DateTime.Now.CompareTo(lastTimeShown.Value.AddDays(GetPeriodLengthInWeeks() * _daysInWeek));
                    message += string.Format(
                        "Time notification should be shown at: {0}; now: {1}. ",
                        lastTimeShown.Value.AddDays(GetPeriodLengthInWeeks() * _daysInWeek), System.DateTime.Now);
                    shouldShow = timeFromLastNotification >= 0;
                    message += string.Format("Should notify? {0}", shouldShow ? "Yes." : "No.");
                }
                Log.Debug("notifications", message);
                if (shouldShow)
                {
                    Notify();
                    // Saved only after Notify, so the next period counts from when the
                    // notification was actually shown.
                    ConfigManager.SetLastTimeNotificationWasShown(System.DateTime.Now, configKeyLastTimeShown);
                }
            }
        }

        protected abstract int GetPeriodLengthInWeeks();

        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            TryNotify();
        }
    }
}
