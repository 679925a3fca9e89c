/*
 * Forwards helper events to the HelperController's event listener, taking the event as an enum
 * value, an integer or an enum member name. The integer and string overloads convert and delegate
 * to the enum overload, which drops the event when no controller instance exists.
 */
using System;
using HelperSystem;
using UnityEngine;

namespace GameUI.Helper
{
    public class HelperUIReporter : MonoBehaviour
    {
        public void ReportEvent(int eventID)
        {
            ReportEvent((HelperEventType)eventID);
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
            ReportEvent((HelperEventType) System.Enum.Parse(typeof (HelperEventType), eventName));
        }
    }
}
