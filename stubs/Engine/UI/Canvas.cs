// Stand-in for Unity's engine: Canvas and CanvasRenderer (UI root and per-graphic render state).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class CanvasRenderer : Component
    {
        private float _alpha = 1f;
        public void SetAlpha(float alpha) { _alpha = alpha; }
        public float GetAlpha() { return _alpha; }
    }
}
