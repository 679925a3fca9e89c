/*
 * Lifts configured UI objects onto the helper's external-UI container when the helper reports a
 * completed condition for their message type, and puts them back when the helper view is hidden.
 * OnConditionCompleteHelper picks the first BinderData whose type matches. It records each
 * object's original parent, sibling index, scale and anchored position, then reparents the objects
 * and, if allowed, adds a pointer-down trigger that hides the helper. Hiding raises
 * HelperUIController.OnViewStateChanged with false, which restores the last moved entry from its
 * cache.
 */
using System.Collections.Generic;
using HelperSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameUI.Helper
{
    public class HelperUIBinder : MonoBehaviour
    {
        [SerializeField]
        private List<BinderData> _bindedData;

        /// <summary>
        /// Entry currently moved onto the helper canvas. It is null when nothing is lifted, so a
        /// hide event without a prior move does nothing.
        /// </summary>
        private BinderData _lastActiveData;

        /// <summary>
        /// Both events are subscribed only while enabled; OnDisable removes both handlers so a
        /// disabled binder never reacts to the static event.
        /// </summary>
        private void OnEnable()
        {
            SingletonMonoBehaviour<HelperController>.Instance.OnCompleteCondition += OnConditionCompleteHelper;
            HelperUIController.OnViewStateChanged += OnHelperViewStateChangedHandler;
        }

        private void OnDisable()
        {
            SingletonMonoBehaviour<HelperController>.Instance.OnCompleteCondition -= OnConditionCompleteHelper;
            HelperUIController.OnViewStateChanged -= OnHelperViewStateChangedHandler;
        }

        private void OnConditionCompleteHelper(HelperMessageType messageType)
        {
            for (int i = 0; i < _bindedData.Count; i++)
            {
                var data = _bindedData[i];
                if (data.MessageType != messageType) continue;
                _lastActiveData = data;

                // Caching must happen before reparenting; otherwise the recorded parent and
                // position would already be the helper container's.
                CacheDataValues(data);
                MoveObjectsToHelperCanvas(data);
                // Only the first matching entry is used; later entries with the same message type
                // are ignored.
                break;
            }
        }

        private void MoveObjectsToHelperCanvas(BinderData data)
        {
            var parentContainer = SingletonMonoBehaviour<HelperController>.Instance.UIController.ParentForExternalUI;
            if (data.AddedUIComponents == null)
                data.AddedUIComponents = new List<Component>();

            foreach (var go in data.Objects)
            {
                go.transform.SetParent(parentContainer);
                // The added EventTrigger is remembered in AddedUIComponents so the restore step
                // can destroy it.
                if (data.CanCloseHelperWindow)
                {
                    EventTrigger trigger = go.AddComponent<EventTrigger>();
                    trigger.triggers.Add(GetUITrigger());
                    data.AddedUIComponents.Add(trigger);
                }
            }
        }

        private void MoveObjectsBackToParent(BinderData data)
        {
            foreach (var go in data.Objects)
            {
                var cachedData = data.CachedData[go.GetInstanceID()];
                RectTransform rectTransform = go.transform as RectTransform;
                // The parent is restored before the sibling index, because SetSiblingIndex orders
                // the object among the children of its current parent. Each object needs a
                // RectTransform and a cache entry from CacheDataValues.
                rectTransform.SetParent(cachedData.ObjectParent);
                rectTransform.SetSiblingIndex(cachedData.SiblingID);
                rectTransform.localScale = cachedData.Scale;
                rectTransform.anchoredPosition = cachedData.AnchoredPosition;

                //destroy added components
                foreach (var c in data.AddedUIComponents)
                    Destroy(c);
            }
            // Clearing this makes later hide events no-ops until another condition lifts objects
            // again.
            _lastActiveData = null;
        }

        private void CacheDataValues(BinderData data)
        {
            if (data.CachedData == null)
                data.CachedData = new Dictionary<int, BinderCache>();

            foreach (var go in data.Objects)
            {
                // An object that is already cached keeps its first recorded placement, so a
                // repeated condition never overwrites the original parent with the helper
                // container.
                if (data.CachedData.ContainsKey(go.GetInstanceID()))
                    continue;

                RectTransform rectTransform = go.transform as RectTransform;
                BinderCache cache = new BinderCache(go.transform.parent,
                    rectTransform.GetSiblingIndex(),
                    rectTransform.localScale,
                    rectTransform.anchoredPosition);
                data.CachedData.Add(go.GetInstanceID(), cache);
            }
        }

        private EventTrigger.Entry GetUITrigger()
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            // The event data is ignored, so any pointer-down on a lifted object closes the helper,
            // which in turn triggers the move back.
            entry.callback.AddListener((data) => { EventTriggerCallback(); });
            return entry;
        }

        private void EventTriggerCallback()
        {
            //close helper canvas
            SingletonMonoBehaviour<HelperController>.Instance.UIController.HideMessage();
        }

        private void OnHelperViewStateChangedHandler(bool isActive, GameObject view)
        {
            // Only the hide transition restores objects; a show event with isActive true is
            // ignored.
            if (!isActive && _lastActiveData != null)
            {
                MoveObjectsBackToParent(_lastActiveData);
            }
        }
    }
}
