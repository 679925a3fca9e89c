/*
 * Drains messages stored by the Google Cloud Messaging plugin and passes them to a callback as one
 * batch. The constructor initialises and registers the service, subscribes to its events, then
 * requests the last stored message. Each loaded message is parsed into RemoteData, removed from
 * the plugin and followed by another load, and an empty load ends the cycle. Received and launched
 * pushes are only logged, and Dispose removes all four subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GALMEZA.Services.Push.Data;
using SA.Common.Pattern;
using UnityEngine;

namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class GCMRemote : IRemotePushService
    {
        private const string GCM_DEBUG_TITLE = "GCM_REMOTE::";

        private OnMessageRecievedDelegate _recivedCallback = null;

        private List<RemoteData> _recievedMessages = new List<RemoteData>();

        /// <summary>
        /// Key substrings to drop; matching uses Contains, so any key with gcm anywhere in it, such
        /// as gcm.notification.title, is excluded.
        /// </summary>
        private List<string> _ignore = new List<string>()
        {
            "gcm",
            "from",
            "google",
            "android",
            "collapse_key"
        };

        public GCMRemote(OnMessageRecievedDelegate recievedCallback)
        {
            _recivedCallback = recievedCallback;
            Singleton<GoogleCloudMessageService>.Instance.Init();
            Singleton<GoogleCloudMessageService>.Instance.RgisterDevice();

            GoogleCloudMessageService.ActionCouldMessageLoaded += OnMessageLoaded;
            GoogleCloudMessageService.ActionCMDRegistrationResult += OnRegistrationResult;
            GoogleCloudMessageService.ActionGCMPushReceived += OnPushRecieved;
            GoogleCloudMessageService.ActionGCMPushLaunched += OnPushRecieved;
            // Runs after the subscriptions so that the load result reaches OnMessageLoaded.
            LoadMessage();
        }

        public void LoadMessage()
        {
            Singleton<GoogleCloudMessageService>.Instance.LoadLastMessage();
        }

        private void OnPushRecieved(string message, Dictionary<string, object> data)
        {
            Debug.Log(GCM_DEBUG_TITLE + message);
            foreach (KeyValuePair<string, object> pair in data)
            {
                Debug.Log("GCM_REMOTE::key:" + pair.Key + " value:" + pair.Value.ToString());
            }
        }

        private void OnMessageLoaded(string lastMessage)
        {
            // An empty load means nothing more is stored: the batch is flushed if it has entries,
            // otherwise the method only logs.
            if (string.IsNullOrEmpty(lastMessage))
            {
                if (_recievedMessages.Count > 0)
                {
                    if (_recivedCallback != null)
                    {
                        // A copy, so the Clear below leaves the callback's list intact.
                        _recivedCallback(new List<RemoteData>(_recievedMessages));
                    }

                    _recievedMessages.Clear();
                }
                Debug.Log("GCM_REMOTE::last message is null");
                return;
            }
            Debug.Log(Singleton<GoogleCloudMessageService>.Instance.lastMessage);

            _recievedMessages.Add(HandleMessage(lastMessage));

            Singleton<GoogleCloudMessageService>.Instance.RemoveLastMessageInfo();

            LoadMessage();
        }

        private void OnRegistrationResult(GP_GCM_RegistrationResult obj)
        {
            Debug.LogFormat("GCM_REMOTE::On registration result.msg:{0},id:{1}", obj.Message, obj.RegistrationDeviceId);
        }

        public void Dispose()
        {
            GoogleCloudMessageService.ActionCouldMessageLoaded -= OnMessageLoaded;
            GoogleCloudMessageService.ActionGCMPushReceived -= OnPushRecieved;
            GoogleCloudMessageService.ActionGCMPushLaunched -= OnPushRecieved;
            GoogleCloudMessageService.ActionCMDRegistrationResult -= OnRegistrationResult;
        }

        private RemoteData HandleMessage(string msg)
        {
            string[] spl = Regex.Split(msg, ",(?=[^,]*=)");   // a comma inside a value (no key= after it) stays in the value

            Dictionary<string, string> toSend = new Dictionary<string, string>();

            string title = string.Empty;
            string body = string.Empty;

            // Example: 'gold=100, gcm.notification.title=Bonus, 5' splits into 'gold=100' and '
            // gcm.notification.title=Bonus, 5'. The second piece sets title to 'Bonus, 5' and is
            // kept out of toSend by the gcm filter, leaving only gold=100.
            foreach (string pair in spl)
            {
                KeyValuePair<string, string> kvp = GetFromMessage(pair);

                // Contains checks the whole pair text, so a value that holds this marker also sets
                // the title.
                if (pair.Contains("gcm.notification.title"))
                {
                    title = kvp.Value;
                }

                if (pair.Contains("gcm.notification.body"))
                {
                    body = kvp.Value;
                }

                bool canAdd = true;

                foreach (string ign in _ignore)
                {
                    if (kvp.Key.Contains(ign))
                    {
                        canAdd = false;
                    }
                }

                if (canAdd)
                {
                    // Add throws ArgumentException when a key repeats within one message.
                    toSend.Add(kvp.Key, kvp.Value);
                }
            }
            return new RemoteData(string.Empty, title, body, toSend);
        }

        private KeyValuePair<string, string> GetFromMessage(string pair)
        {
            // Only the first two pieces are used: 'a=b=c' yields value 'b', and a piece with no
            // '=' makes spl[1] throw IndexOutOfRangeException.
            string[] spl = pair.Split(new char[] { '=' });

            for (int i = 0; i < spl.Length; i++)
            {
                spl[i] = spl[i].Trim();
            }
            return new KeyValuePair<string, string>(spl[0], spl[1]);
        }

        /// <summary>
        /// Reads timestamp as milliseconds since the Unix epoch in UTC, so 1500 lands one and a
        /// half seconds after it.
        /// </summary>
        private DateTime UnixToDateTime(double timestamp)
        {
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dateTime.AddMilliseconds(timestamp);
        }
    }
}
