using UnityEngine;

namespace GameItems
{
    /// <summary>
    /// Keeps the layout of its RectTransform: stored when the object is switched off, put back when it is switched on.
    /// </summary>
    public class RectTransformSaver : MonoBehaviour
    {
        private bool _isSaved;
        private Vector2 _anchorMin;
        private Vector2 _anchorMax;
        private Vector2 _pivot;
        private Vector2 _sizeDelta;
        private Vector3 _localPosition;

        private void OnDisable()
        {
            var rect = (RectTransform)transform;
            _anchorMin = rect.anchorMin;
            _anchorMax = rect.anchorMax;
            _pivot = rect.pivot;
            _sizeDelta = rect.sizeDelta;
            _localPosition = rect.localPosition;
            _isSaved = true;
        }

        private void OnEnable()
        {
            if (!_isSaved)
            {
                return;
            }

            var rect = (RectTransform)transform;
            rect.anchorMin = _anchorMin;
            rect.anchorMax = _anchorMax;
            rect.pivot = _pivot;
            rect.sizeDelta = _sizeDelta;
            rect.localPosition = _localPosition;
        }
    }
}
