/*
 * When the helper reports a completed condition, moves the highlight hole and the gesture root
 * onto the world position of the first object of the first BinderData matching that message type.
 * The gesture root's first child then gets its x scale recomputed from HelperUtils.GetSide at the
 * new position, matching what HelperUIController does when showing a message.
 */
using System.Collections.Generic;
using HelperSystem;
using HelperSystem.Utils;
using UnityEngine;

namespace GameUI.Helper
{
    public sealed class HelperUIHoleCorrector : MonoBehaviour
    {
        [SerializeField]
        private List<BinderData> _bindedData;

        private void OnEnable()
        {
            SingletonMonoBehaviour<HelperController>.Instance.OnCompleteCondition += OnCompleteConditionHandler;
        }

        private void OnDisable()
        {
            SingletonMonoBehaviour<HelperController>.Instance.OnCompleteCondition -= OnCompleteConditionHandler;
        }

        private void OnCompleteConditionHandler(HelperMessageType messageType)
        {
            for (int i = 0; i != _bindedData.Count; i++)
            {
                if (_bindedData[i].MessageType != messageType) continue;
                var data = _bindedData[i];
                // Only the first object of the entry is used, so the Objects list must hold at
                // least one.
                GameObject go = data.Objects[0];
                
                var bg = SingletonMonoBehaviour<HelperController>.Instance.UIController.HighlightBG;
                // World position is copied, so the highlight lines up with the target even when
                // the two sit under different parents.
                bg.position = go.transform.position;
                
                var gestureRoot = SingletonMonoBehaviour<HelperController>.Instance.UIController.GestureRoot;
                gestureRoot.position = go.transform.position;
                var gestureObject = gestureRoot.GetChild(0);
                if (gestureObject != null)
                {
                    gestureObject.localScale = new Vector3(HelperUtils.GetSide(gestureRoot.position),
                        gestureObject.localScale.y,
                        gestureObject.localScale.z);
                }

                break;
            }
        }
    }
}
