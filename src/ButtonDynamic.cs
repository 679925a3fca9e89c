/*
 * Moves a UI element from a point given as a fraction of the canvas size to a destination's
 * anchored position, scaling it between start and finish values. Init must run first to set the
 * endpoints and reset the clock. Update then follows the curve using unscaled time, so the move
 * continues while the game is paused. On arrival it fires Arrived with the GameObject and removes
 * only this component.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

class ButtonDynamic : MonoBehaviour
{
    public Action<GameObject> Arrived;
    private float _duration;
    private Vector2 _start;
    private Vector2 _finish;
    private AnimationCurve _speed;
    private float _scaleStart = 1f;
    private float _scaleFinish;
    private float _time;
    public void Init(GameObject go, Vector2 viewportPosition, RectTransform destination, AnimationCurve speed, Canvas canv, float duration, float scaleStart, float scaleFinish)
    {
        _scaleStart = scaleStart;

        var ct = canv.GetComponent<RectTransform>();
        // Viewport fractions are multiplied by the canvas size, e.g. (0.5, 0.25) on an 800x600
        // canvas gives (400, 150).
        _start = new Vector2(viewportPosition.x * ct.sizeDelta.x, viewportPosition.y * ct.sizeDelta.y);
        _finish = destination.anchoredPosition;
        _scaleFinish = scaleFinish;
        _duration = duration;
        _speed = speed;
        _time = 0f;
        (transform as RectTransform).anchoredPosition = _start;
    }

    void Update()
    {
        if (_time >= _duration)
        {
            if (Arrived != null)
                Arrived(gameObject);
            Destroy(this);
        }
        else
        {
            var rt = transform as RectTransform;
            var t = _speed.Evaluate(_time / _duration);
            // Blends from _scaleStart at t=0 to _scaleFinish at t=1, e.g. start 1, finish 0.5, t
            // 0.5 gives 0.75.
            var s = (1f - t) * (_scaleStart - _scaleFinish) + _scaleFinish;
            rt.anchoredPosition = Vector2.Lerp(_start, _finish, t);
            rt.localScale = Vector3.one * s;
            _time += Time.unscaledDeltaTime;
        }
    }

    void OnDestroy()
    {
        Arrived = null;
    }
}
