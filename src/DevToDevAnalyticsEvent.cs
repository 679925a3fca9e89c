/*
 * Analytics trigger that sends its category to DevToDev instead of Google Analytics.
 */
using System;
using System.Collections.Generic;
using DevToDev;
using UnityEngine;

public class DevToDevAnalyticsEvent : SendAnalyticsEvent
{
    [Header("This script use only category value!")]
    [SerializeField] private List<Pair> _params;

    /// <summary>
    /// One-time events pass category as both arguments and skip the parameters. Otherwise a plain
    /// custom event is sent when no pairs are set, and one carrying every key/value pair when they
    /// are.
    /// </summary>
    protected override void SendEvent() {
        if (OneTimeEvent) {
            new DevToDevOneTimeEvent(category, category).Send();
            return;
        }

        if (_params.IsNullOrEmpty()) {
            DevToDev.Analytics.CustomEvent(category);
        } else {
            var eventParams = new CustomEventParams();
            foreach (var pair in _params) {
                eventParams.AddParam(pair.Key, pair.Value);
            }
            DevToDev.Analytics.CustomEvent(category, eventParams);
        }
    }

    [Serializable]
    internal class Pair
    {
        public string Key;
        public string Value;
    }
}
