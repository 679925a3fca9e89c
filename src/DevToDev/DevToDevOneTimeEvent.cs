/*
 * Sends a custom analytics event at most once while a PlayerPrefs flag with the given name exists.
 * Send checks that flag first and reports the event with parameters when some were supplied,
 * otherwise without. It then stores the flag and returns the same instance so calls can be
 * chained.
 */
using UnityEngine;

namespace DevToDev
{
    /// <summary>
    /// Describes event, which should be sent only once per user
    /// </summary>
    public class DevToDevOneTimeEvent
    {
        private string _prefsName;
        private string _eventName;
        private CustomEventParams _eventParams;

        public DevToDevOneTimeEvent(string prefsName, string eventName, CustomEventParams customParams)
        {
            _prefsName = prefsName;
            _eventName = eventName;
            _eventParams = customParams;
        }

        public DevToDevOneTimeEvent(string prefsName, string eventName) : this(prefsName, eventName, null)
        {
        }
        /// <summary>
        /// Target method to trigger
        /// </summary>
        public DevToDevOneTimeEvent Send()
        {
            if (PlayerPrefs.HasKey(_prefsName))
                return this;
            if (_eventParams != null)
                Analytics.CustomEvent(_eventName, _eventParams);
            else
                Analytics.CustomEvent(_eventName);
            // Written only after the event call, so if that call throws, the flag stays unset and
            // a later Send tries again.
            PlayerPrefs.SetInt(_prefsName, 1);
            return this;
        }
    }
}
