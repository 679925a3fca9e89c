/*
 * Local push service whose every method returns immediately, so creating or cancelling
 * notifications has no effect.
 */
using System;

namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class LocalDummy : ILocalPushService
    {
        public void CreatePush(string title, string message, DateTime fireTime)
        {
            return;
        }

        public void CancelAllNotifications()
        {
           return;
        }

        public void Dispose()
        {
            return;
        }
    }
}
