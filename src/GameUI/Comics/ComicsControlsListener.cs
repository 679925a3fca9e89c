/*
 * Turns a held left mouse button into at most one horizontal swipe event per press. The press
 * point is stored, and each frame while the button is held the distance to the current point is
 * compared with _swipeDelta. The first time it is exceeded, the dominant axis decides whether
 * SwipeLeft, SwipeRight or nothing is raised through OnActionUsed.
 */
using System;
using UnityEngine;

namespace GameUI.Comics
{
    public class ComicsControlsListener : MonoBehaviour
    {
        public enum ControlActionType
        {
            SwipeLeft,
            SwipeRight
        }

        public event Action<ControlActionType> OnActionUsed;

        [SerializeField]
        private Camera _castCamera;
        [SerializeField]
        private float _swipeDelta;

        private float _axisVal;

        #region Drag_VARS
        private Vector3 _initialPoint;
        private Vector3 _currentPoint;
        /// <summary>
        /// Latches after the first threshold crossing so a long drag fires only once; it is cleared
        /// when the button is released.
        /// </summary>
        private bool _actionComplete;
        #endregion


        #region UNITY_CALLS
        private void Update()
        {
            MouseSwipe();
        }
        #endregion

        private void MouseSwipe()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _initialPoint = GetPosition(Input.mousePosition);
            }

            if (Input.GetMouseButton(0))
            {
                _currentPoint = GetPosition(Input.mousePosition);

                if(GetDistance() > _swipeDelta && !_actionComplete)
                {
                    var directional = _initialPoint - _currentPoint;

                    // Only drags that are mostly horizontal raise an event; a vertical or exactly
                    // diagonal drag still sets the latch and uses up the press.
                    if (directional.x * directional.x > directional.y * directional.y)
                    {
                        // directional is start minus current, so a start x of 100 and a current x
                        // of 160 give -60: the pointer moved right, which raises SwipeRight.
                        if (directional.x < 0)
                        {
                            RaiseOnActionUsed(ControlActionType.SwipeRight);
                        }

                        if (directional.x > 0)
                        {
                            RaiseOnActionUsed(ControlActionType.SwipeLeft);
                        }
                    }

                    _actionComplete = true;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                _actionComplete = false;
            }
        }

        #region MOUSE_CONTROL
        private Vector3 GetPosition(Vector3 input)
        {
            return _castCamera.WorldToScreenPoint(input);
        }
        private float GetDistance()
        {
            return (_initialPoint - _currentPoint).magnitude;
        }
        #endregion
        #region INVOKERS
        private void RaiseOnActionUsed(ControlActionType actionType)
        {
            if (OnActionUsed != null)
                OnActionUsed(actionType);
        }
        #endregion
    }
}
