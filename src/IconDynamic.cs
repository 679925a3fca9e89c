/*
 * Flies an icon from a canvas-relative point to a destination's anchored position, shrinking it
 * from scale 1 to _scaleFinish along a curve. Init arms it through _enable. On arrival it fires
 * Arrived once and goes idle, but the component stays.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

class IconDynamic : MonoBehaviour
{
    public Action<GameObject> Arrived;
    [SerializeField]
    private Image _img;
    private float _duration;
    private Vector2 _start;
    private Vector2 _finish;
    private AnimationCurve _speed;
    private float _scaleFinish;
    private float _time;
    private bool _enable;
    public void Init(Effect2DMoveIconArgs args, RectTransform dest, AnimationCurve speed, Canvas canv, float duration, float scaleFinish)
    {
        _img.sprite = args.Icon;

        var ct = canv.GetComponent<RectTransform>();
        // Viewport fractions are scaled by the canvas size, e.g. (0.5, 0.5) on 1000x500 gives
        // (500, 250).
        _start = new Vector2(args.ViewportPosition.x * ct.sizeDelta.x, args.ViewportPosition.y * ct.sizeDelta.y);
        _finish = dest.anchoredPosition;
        _scaleFinish = scaleFinish;
        _duration = duration;
        _speed = speed;
        _time = 0f;
        _enable = true;
        (transform as RectTransform).anchoredPosition = _start;
    }

    void Update()
    {
        if (!_enable)
            return;
        if (_time >= _duration)
        {
            if (Arrived != null)
                Arrived(gameObject);
            _enable = false;
        }
        else
        {
            var rt = transform as RectTransform;
            var t = _speed.Evaluate(_time / _duration);
            // Goes from 1 at t=0 to _scaleFinish at t=1, e.g. finish 0.2, t 0.5 gives 0.6.
            var s = (1f - t) * (1f - _scaleFinish) + _scaleFinish;
            rt.anchoredPosition = Vector2.Lerp(_start, _finish, t);
            rt.localScale = Vector3.one * s;
            // Scaled time, so the flight stops while Time.timeScale is zero.
            _time += Time.deltaTime;
        }
    }

    void OnDestroy()
    {
        Arrived = null;
    }
}
