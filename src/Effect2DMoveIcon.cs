/*
 * Starts flying-icon UI effects toward a destination rect on a canvas. The args-based path spawns
 * a pooled prefab under the canvas, passes it to IconDynamic with the curve and Duration, and
 * despawns it when Arrived fires. The object-based path moves an existing object with
 * ButtonDynamic, adding that component on first use, with a fixed 3 where the other path passes
 * Duration.
 */
using UnityEngine;

public class Effect2DMoveIcon : MonoBehaviour
{
    [SerializeField]
    private RectTransform destination;
    [SerializeField]
    private Canvas canvas;
    /// <summary>
    /// Both curves are linear, from (0,0) to (1,1).
    /// </summary>
    AnimationCurve speed = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    AnimationCurve speedButton = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    [SerializeField]
    private float Duration = 1;
    [SerializeField]
    private float ScaleFinish = 0.4f;

    public void Init(IEffect2DArgs args, GameObject prefab)
    {
        var go = SmartPool.Instance.Spawn(prefab, canvas.GetComponent<RectTransform>(), Vector3.one);
        var icon = go.GetComponent<IconDynamic>();
        // Subscribing before Init makes sure the arrival handler is in place when the icon starts.
        icon.Arrived += OnIconArrived;
        icon.Init((Effect2DMoveIconArgs)args, destination, speed, canvas, Duration, ScaleFinish);
    }

    void OnIconArrived(GameObject go)
    {
        SmartPool.Instance.Despawn(go);
    }

    public void Init(GameObject go, Vector2 ViewportPosition, RectTransform destination, float scaleStart, float scaleFinish)
    {
        var icon = go.GetComponent<ButtonDynamic>();
        if (icon == null) icon = go.AddComponent<ButtonDynamic>();
        icon.Init(go, ViewportPosition, destination, speedButton, canvas, 3, scaleStart, scaleFinish);
    }
}
