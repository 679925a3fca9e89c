/*
 * Singleton that schedules and cancels local notifications through an Android service. It also
 * polls a remote push service every five seconds and passes received messages to
 * OnRemoteMessageRecievedEvent.
 */
namespace GALMEZA.Services.Push
{
    using Behaviors;
    using Data;
    using System.Collections.Generic;
    using UnityEngine;

    public class PushController : SingletonMonoBehaviour<PushController>
    {
        public event OnMessageRecievedDelegate OnRemoteMessageRecievedEvent = (obj) => { };

        private IRemotePushService remoteBehavior;
        /// <summary>
        /// Created on the first poll with OnRemoteMsgRecieved as its callback, then reused.
        /// </summary>
        private IRemotePushService RemoteBehavior
        {
            get
            {
                if (remoteBehavior != null)
                {
                    return remoteBehavior;
                }

                remoteBehavior = new GCMRemote(OnRemoteMsgRecieved);
                return remoteBehavior;
            }
        }


        private ILocalPushService _localBehavior;

        protected override void OnAwake()
        {
            base.OnAwake();


            // CreatePush and CancelLocalPushes depend on this assignment, so they must not run
            // before OnAwake.
            _localBehavior = new AndroidPushService();
            // InvokeRepeating finds the method by name, so renaming UpdateRemoteMessages silently
            // stops polling; the first poll runs right away.
            InvokeRepeating("UpdateRemoteMessages", 0f, 5f);
        }

        public void CreatePush(string title, string msg, System.DateTime fireTime)
        {
            _localBehavior.CreatePush(title, msg, fireTime);
        }

        public void CancelLocalPushes()
        {
            _localBehavior.CancelAllNotifications();
        }

        private void UpdateRemoteMessages()
        {
            RemoteBehavior.LoadMessage();
        }

        private void OnRemoteMsgRecieved(List<RemoteData> data)
        {
            Debug.Log("invoke callback in push controller");
            OnRemoteMessageRecievedEvent(data);
        }
    }
}
