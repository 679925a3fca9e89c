using System;
using HelperSystem;
using UnityEngine;

namespace GameUI.Helper
{
    public class HelperUIReporter : MonoBehaviour
    {
        public void ReportEvent(int eventID)
        {
            HelperEventType type = (HelperEventType)eventID; 
            ReportEvent(type);
        }

        public void ReportEvent(HelperEventType eventType)
        {
            if (SingletonMonoBehaviour<HelperController>.HasInstance)
            {
                SingletonMonoBehaviour<HelperController>.Instance.EventListener.ReportEvent(eventType);
            }
        }

        public void ReportEvent(string eventName)
        {
            HelperEventType eventType;
            eventType = (HelperEventType) System.Enum.Parse(typeof (HelperEventType), eventName);
            ReportEvent(eventType);
        }
    }
}
