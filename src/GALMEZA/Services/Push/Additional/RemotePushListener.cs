/*
 * Forwards batches of remote push messages to notification handlers. Start registers the gold
 * handler and subscribes to the push controller's event, and OnDisable unsubscribes. Within one
 * batch, messages are offered in order until one is handled, after which the rest of the batch is
 * skipped. The flag is reset when the batch ends.
 */
using System.Collections.Generic;
using GALMEZA.Services.Push.Additional.NotificationHandlers;
using GALMEZA.Services.Push.Data;
using UnityEngine;

namespace GALMEZA.Services.Push.Additional
{
    public class RemotePushListener : MonoBehaviour
    {
        private const string GOLD_DATA = "gold";

        private List<INotificationHandler> _handlers = new List<INotificationHandler>();

        private bool _isGoldAlreadyHandled = false;

        private void Start()
        {
            _handlers.Add(new GoldHandler());
            SingletonMonoBehaviour<PushController>.Instance.OnRemoteMessageRecievedEvent += OnRemoteMessagesRecievedEventHandler;
        }

        private void OnDisable()
        {
            SingletonMonoBehaviour<PushController>.Instance.OnRemoteMessageRecievedEvent -= OnRemoteMessagesRecievedEventHandler;
        }

        private void OnRemoteMessagesRecievedEventHandler(List<RemoteData> dataset)
        {
            foreach (RemoteData data in dataset)
            {
                Debug.Log("LISTENER::RECIEVED DATA");
                if (data == null || data.recievedData == null)
                {
                    continue;
                }
                foreach (INotificationHandler handler in _handlers)
                {
                    // Example: in a batch of three where the first message has neither key and the
                    // second has gold, the second is handled and the third is ignored.
                    if (handler is GoldHandler && !_isGoldAlreadyHandled)
                    {
                        _isGoldAlreadyHandled = handler.HandleNotification(data);
                    }
                }
            }
            _isGoldAlreadyHandled = false;
        }
    }
}
