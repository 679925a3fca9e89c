/*
 * Schedules local notifications from a title, message and fire time, and cancels all of them.
 * Being IDisposable, it must be disposed after use.
 */
using System;
using UnityEngine;
using GALMEZA.Services.Push.Data;

namespace GALMEZA.Services.Push
{
    public interface ILocalPushService : IDisposable
    {
        void CreatePush(string title, string message, DateTime fireTime);
        void CancelAllNotifications();
    }
}
