/*
 * Contract for analytics sinks that record categorized events with an integer value, and timings.
 */
using System;

namespace Analytics
{
    public interface IListener
    {
        void TrackEvent(string category, string action, string label, int value);

        void TrackTime(string category, string variable, TimeSpan time, string label);
    }
}
