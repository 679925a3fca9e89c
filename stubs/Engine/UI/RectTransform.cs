// Stand-in for Unity's engine: RectTransform (anchors, pivot, size and anchored position over Transform).
namespace UnityEngine
{
    // localPosition (x, y) is the pivot's place in the parent; anchoredPosition is that place measured from
    // the anchor reference point (parent rect, anchors lerped by the pivot), as in Unity.
    public class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);

        protected RectTransform() { }

        public Vector2 anchorMin { get { return _anchorMin; } set { Vector2 a = anchoredPosition; _anchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { Vector2 a = anchoredPosition; _anchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get { return _pivot; } set { Vector2 a = anchoredPosition; _pivot = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; Vector2 r = AnchorReference(); return new Vector2(lp.x - r.x, lp.y - r.y); }
            set { Vector3 lp = localPosition; Vector2 r = AnchorReference(); localPosition = new Vector3(r.x + value.x, r.y + value.y, lp.z); }
        }

        // size of the rect: the parent's size spanned by the anchors plus sizeDelta
        private Vector2 Size()
        {
            Vector2 ps = ParentSize();
            return new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
        }

        private Vector2 ParentSize() { RectTransform p = parent as RectTransform; return p != null ? p.Size() : new Vector2(0f, 0f); }

        private Vector2 AnchorReference()
        {
            RectTransform p = parent as RectTransform;
            if (p == null) return new Vector2(0f, 0f);
            Vector2 ps = p.Size();
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x, ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(ps.x * (ax - p._pivot.x), ps.y * (ay - p._pivot.y));
        }
    }
}
