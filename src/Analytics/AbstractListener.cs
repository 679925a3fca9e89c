/*
 * Base for analytics listeners that forward events and timings to GoogleAnalyticsService.
 */
using System;

namespace Analytics
{
    public abstract class AbstractListener : IListener
    {
        #region IListener implementation

        public void TrackEvent(string category, string action, string label = "", int value=1)
        {
            GoogleAnalyticsService.SendEvent(category, action, label, value);
            Log (string.Format("category:{0},action:{1}, label:{2}, value{3}", category, action, label, value));
        }



        public void TrackTime(string category, string variable, TimeSpan time, string label)
        {
            // Convert.ToInt32 rounds to the nearest whole millisecond (1500.6 ms becomes 1501). It
            // throws OverflowException for spans beyond int range, about 24.8 days.
            var milliseconds = Convert.ToInt32(time.TotalMilliseconds);
            GoogleAnalyticsService.TrackTime(category, variable, milliseconds, label);
        }

        #endregion

        private void Log(string message)
        {
        }
    }
}
