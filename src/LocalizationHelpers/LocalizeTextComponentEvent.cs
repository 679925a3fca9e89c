/*
 * UnityEvent that LocalizedText raises with the Text it has just localized.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LocalizationHelpers{
	[System.Serializable]
	public class LocalizeTextComponentEvent : UnityEvent<Text> {
	}
}
