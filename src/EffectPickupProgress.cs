/*
 * Shows a radial fill at the screen position of a world point and invokes the callback when the
 * fill completes. Init stops any fill still running before it starts a new one, so only one runs
 * at a time and the earlier callback is dropped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EffectPickupProgress : MonoBehaviour
{

    [SerializeField]
    private Image pickupIndicator;
    [SerializeField]
    private RectTransform _canvRect;

    private bool _inProgress;
    PuckupProgressArgs _args;
    IEnumerator pickup;
    public void Init(IEffect2DArgs args)
    {
        if (_inProgress)
        {
            StopCoroutine(pickup);
            pickup = null;
        }
        _inProgress = true;
        _args = (PuckupProgressArgs)args;
        pickup = Pickup();
        StartCoroutine(pickup);
    }

    IEnumerator Pickup()
    {
        pickupIndicator.gameObject.SetActive(true);
        Vector2 viewportPos = SettingsController.Instance.GetNPCamera().WorldToViewportPoint(_args.WorldPosition);
        // Scales the 0..1 viewport position by canvas size and lossy scale; the viewport point
        // (0.5,0.5) on an 800x600 canvas at scale 1 gives (400,300).
        var screenPos = new Vector2(_canvRect.sizeDelta.x * viewportPos.x * _canvRect.lossyScale.x, _canvRect.sizeDelta.y * viewportPos.y * _canvRect.lossyScale.y);
        pickupIndicator.gameObject.transform.position = screenPos;

        float t = 0;
        while (t < 1)
        {
            pickupIndicator.fillAmount = t;
            yield return null;
            // t grows by the elapsed fraction of args.Time seconds, so with Time 2 the fill
            // completes after about 2 seconds.
            t += Time.deltaTime / _args.Time;
        }
        pickupIndicator.gameObject.SetActive(false);

        if (_args.Callback != null)
        {
            _args.Callback();
        }
        _inProgress = false;
        pickup = null;
    }
}
