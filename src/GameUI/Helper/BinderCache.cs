using UnityEngine;

namespace GameUI.Helper
{
    /// <summary>
    /// Where a bound UI object stood before it was moved onto the helper canvas.
    /// </summary>
    public class BinderCache
    {
        public readonly Transform ObjectParent;
        public readonly int SiblingID;
        public readonly Vector3 Scale;
        public readonly Vector2 AnchoredPosition;

        public BinderCache(Transform objectParent, int siblingID, Vector3 scale, Vector2 anchoredPosition)
        {
            ObjectParent = objectParent;
            SiblingID = siblingID;
            Scale = scale;
            AnchoredPosition = anchoredPosition;
        }
    }
}
