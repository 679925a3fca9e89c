// Stand-in for Unity's engine: UnityEngine.UI graphics (Graphic, Text, Image) keeping what is set.
using System.Collections;

namespace UnityEngine.UI
{
    /// <summary>
    /// Not abstract here as Unity's Graphic is; it keeps color and raycastTarget without any
    /// redraw.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : MonoBehaviour
    {
        private Color _color = Color.white;
        private bool _raycastTarget = true;
        private CanvasRenderer _canvasRenderer;
        private int _tween;

        public virtual Color color { get { return _color; } set { _color = value; } }
        public virtual bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (_canvasRenderer == null || _canvasRenderer.gameObject != gameObject)
                    _canvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return _canvasRenderer;
            }
        }

        // Tweens the CanvasRenderer alpha (shown alpha = color.a * that alpha) as Unity does:
        // at once when the duration is 0 or the object is inactive, else over the coming frames.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            int id = ++_tween;
            if (duration <= 0f || !isActiveAndEnabled) { canvasRenderer.SetAlpha(alpha); return; }
            StartCoroutine(FadeAlpha(id, canvasRenderer.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        private IEnumerator FadeAlpha(int id, float from, float to, float duration, bool ignoreTimeScale)
        {
            float t = 0f;
            while (t < duration && id == _tween)
            {
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(t / duration)));
                if (t < duration) yield return null;
            }
        }
    }

    /// <summary>
    /// Keeps only the string, with null stored as empty; font and best fit are plain fields and
    /// nothing is laid out.
    /// </summary>
    public class Text : Graphic
    {
        private string _text = "";
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
        public Font font;
        public bool resizeTextForBestFit;
    }

    public class Image : Graphic
    {
        private float _fillAmount = 1f;
        public Sprite sprite;
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }
}
