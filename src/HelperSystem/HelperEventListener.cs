using System.Collections.Generic;
using UnityEngine;

namespace HelperSystem
{
    /// <summary>
    /// Keeps the helper events that the game reported; the conditions ask it whether their event came.
    /// </summary>
    public class HelperEventListener
    {
        private readonly HashSet<HelperEventType> _recievedEvents = new HashSet<HelperEventType>();

        public void ReportEvent(HelperEventType eventType)
        {
            if (_recievedEvents.Add(eventType))
            {
                Debug.Log("HELPER::event " + eventType);
            }
        }

        public bool IsRecieved(HelperEventType eventType)
        {
            return _recievedEvents.Contains(eventType);
        }
    }
}
