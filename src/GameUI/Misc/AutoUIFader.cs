/*
 * Fades a set of UI Graphics between a minimum and a maximum alpha with Graphic.CrossFadeAlpha,
 * started manually, on Start or on each enable according to _startType. Every fade stops the
 * previous one, blocks raycasts on all targets for its duration and afterwards re-enables them
 * only if the target alpha is above zero. Overloads that take a time or a target value store them
 * in the serialized fields, so later parameterless calls reuse them. The immediate variants snap
 * alpha with a zero-duration cross-fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Misc
{
    public class AutoUIFader : MonoBehaviour
    {
        private enum StartType{Manual, OnStart, OnEnable}
        [SerializeField]
        private Graphic[] _targetViews;
        [SerializeField]
        private StartType _startType;
        [SerializeField]
        private float _fadeTime;
        [SerializeField]
        private float _max_alpha = 1f;
        [SerializeField]
        private float _min_alpha;

        private IEnumerator _changeAlpha;

        private void Start()
        {
            if (_startType == StartType.OnStart)
                Show();
        }
        
        private void OnEnable()
        {
            if (_startType == StartType.OnEnable)
                Show();
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            StopAllCoroutines();
            _changeAlpha = ChangeAlpha(_fadeTime,_min_alpha);
            StartCoroutine(_changeAlpha);
        }

        public void Hide(bool immediate)
        {
            if (immediate)
            {
                StopAllCoroutines();
                foreach (var targetView in _targetViews)
                {
                    targetView.CrossFadeAlpha(_min_alpha, 0f, true);
                }
            }
            else
            {
                Hide();
            }
        }

        public void Hide(float time)
        {
            _fadeTime = time;
            Hide();
        }
        
        public void Hide(float time, float targetValue)
        {
            _fadeTime = time;
            _min_alpha = targetValue;
            Hide();
        }       
        
        [ContextMenu("Show")]
        public void Show()
        {
            StopAllCoroutines();
            _changeAlpha = ChangeAlpha(_fadeTime,_max_alpha);
            StartCoroutine(_changeAlpha);
        }
        
        public void Show(bool immediate)
        {
            if (immediate)
            {
                StopAllCoroutines();
                foreach (var targetView in _targetViews)
                {
                    targetView.CrossFadeAlpha(_max_alpha, 0f, true);
                }
            }
            else
            {
                Show();
            }
        }

        public void Show(float time, float targetValue)
        {
            _fadeTime = time;
            _max_alpha = targetValue;
            Show();
        } 
        
        public void Show(float time)
        {
            _fadeTime = time;
            Show();
        }

        private IEnumerator ChangeAlpha(float time, float targetValue)
        {
            foreach (var targetView in _targetViews)
            {
                // Raycasts are blocked during the fade so a fading element cannot be clicked.
                targetView.raycastTarget = false;
                // CrossFadeAlpha changes the CanvasRenderer alpha, not Graphic.color, and here it
                // ignores the time scale.
                targetView.CrossFadeAlpha(targetValue,time,true);
            }
             // The countdown only waits out the fade so the raycast state is updated after it
             // ends. With a time of 0, the loop is skipped and raycasts update at once.
             while (time > 0f)
	        {
	            time -= Time.deltaTime;
	            yield return null;
	        }
            foreach (var targetView in _targetViews)
            {
                // A fade to alpha 0 leaves the targets non-clickable; any positive alpha makes
                // them clickable again.
                targetView.raycastTarget = targetValue>0;
            }
        }
        
        [ContextMenu("Pick all graphic objects")]
        private void PickAllGraphicObjects()
        {
            // Collects the Graphics on this object and its active children, replacing the current
            // list.
            _targetViews = GetComponentsInChildren<Graphic>();
        }
    }
}
