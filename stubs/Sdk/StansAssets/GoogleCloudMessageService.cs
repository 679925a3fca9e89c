// Stand-in for Stan's Assets push (GoogleCloudMessageService, GP_GCM_RegistrationResult) and AndroidMessage: push messages come from a queue the host or a test fills; dialogs are logged.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public class GP_GCM_RegistrationResult : Result
{
    public string RegistrationDeviceId;
}

public class GoogleCloudMessageService : Singleton<GoogleCloudMessageService>
{
    static readonly Queue<string> s_messages = new Queue<string>();
    bool _registering;

    public static event Action<string> ActionCouldMessageLoaded = delegate { };
    public static event Action<GP_GCM_RegistrationResult> ActionCMDRegistrationResult = delegate { };
    public static event Action<string, Dictionary<string, object>> ActionGCMPushReceived = delegate { };
    public static event Action<string, Dictionary<string, object>> ActionGCMPushLaunched = delegate { };

    // Host-facing (not SDK API): a push arrives; it waits in the queue as the "last message" and is announced at once.
    public static void EnqueueMessage(string message)
    {
        s_messages.Enqueue(message);
        var data = new Dictionary<string, object>();
        foreach (string pair in message.Split(','))
        {
            string[] kv = pair.Split(new[] { '=' }, 2);
            if (kv.Length == 2) data[kv[0].Trim()] = kv[1].Trim();
        }
        ActionGCMPushReceived(message, data);
    }

    public string lastMessage { get; private set; }

    public void Init() { Debug.Log("[GCM] init"); }

    // Answered on the next frame, as the device answers later.
    public void RgisterDevice() { _registering = true; }

    void Update()
    {
        if (!_registering) return;
        _registering = false;
        ActionCMDRegistrationResult(new GP_GCM_RegistrationResult { IsSucceeded = true, Message = "registered", RegistrationDeviceId = "local:" + Environment.MachineName });
    }

    public void LoadLastMessage()
    {
        lastMessage = s_messages.Count > 0 ? s_messages.Peek() : null;
        ActionCouldMessageLoaded(lastMessage);
    }

    public void RemoveLastMessageInfo()
    {
        if (s_messages.Count > 0) s_messages.Dequeue();
        lastMessage = null;
    }
}

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("[AndroidMessage] " + title + ": " + message);
        return new AndroidMessage();
    }
}
