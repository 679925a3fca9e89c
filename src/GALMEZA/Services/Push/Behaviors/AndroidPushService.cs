/*
 * CreatePush returns early unless fireTime is later than now, and otherwise passes it to
 * PushUtility.SetSilent. Cancelling and disposing do nothing.
 */
using System;
using UnityEngine;

namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class AndroidPushService : ILocalPushService
    {
        public void CreatePush(string title, string message, DateTime fireTime)
        {
            // DateTime.CompareTo compares ticks and ignores Kind, so fireTime is compared as if it
            // were UTC.
            if (fireTime.CompareTo(DateTime.UtcNow) <= 0)
            {
                // Trying to create push for current time or past.
                return;
            }

            PushUtility.SetSilent(ref fireTime);
        }

        public void CancelAllNotifications()
        {
          
        }

        public void Dispose()
        {
           return;
        }
    }
}
