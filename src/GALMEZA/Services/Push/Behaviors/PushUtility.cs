/*
 * Moves a notification time out of night hours to 10:00 local time.
 */
namespace GALMEZA.Services.Push.Behaviors
{
    using System;

    public static class PushUtility
    {
        /// <summary>
        /// A time between today 23:00 and tomorrow 10:00 local becomes tomorrow 10:00, and a time
        /// before today 10:00 becomes today 10:00. For example, 02:00 tomorrow goes to 10:00
        /// tomorrow and 08:00 today goes to 10:00 today. The result is written back in UTC.
        /// </summary>
        public static void SetSilent(ref DateTime fireTime)
        {
            var nightEnd = DateTime.Today.AddHours(23);
            var morningTime = DateTime.Today.AddHours(10);
            var silentTime = morningTime.AddDays(1);
            var fireLocalTime = fireTime.ToLocalTime();

            if (fireLocalTime.CompareTo(nightEnd) > 0 && fireLocalTime.CompareTo(silentTime) < 0)
            {
                fireLocalTime = silentTime;
            }

            if (fireLocalTime.CompareTo(morningTime) < 0)
            {
                fireLocalTime = morningTime;
            }
            fireTime = fireLocalTime.ToUniversalTime();
        }
    }
}
