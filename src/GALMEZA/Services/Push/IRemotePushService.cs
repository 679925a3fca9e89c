/*
 * A disposable service that loads remote messages. The delegate passes a list of received payloads
 * to its subscriber.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GALMEZA.Services.Push.Data;

namespace GALMEZA.Services.Push
{
    public delegate void OnMessageRecievedDelegate(List<RemoteData> data);

    public interface IRemotePushService : IDisposable
    {
        void LoadMessage();
    }
}
