/*
 * A handler given one remote notification payload, which answers with a bool.
 */
using UnityEngine;
using GALMEZA.Services.Push.Data;

namespace GALMEZA.Services.Push
{
    public interface INotificationHandler
    {
        bool HandleNotification(RemoteData data);
    }
}
