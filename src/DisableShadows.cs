/*
 * Works like two inspector buttons that strip or restore shadow casting, shadow receiving and
 * reflection probe use on the renderers under this object. ExecuteInEditMode makes Update run in
 * the editor as well, so ticking a box applies the change at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisableShadows : MonoBehaviour
{
    public bool disableShadows;
    public bool enableShadows;
	
	void Start ()
	{
     
	}
    void Update()
    {
        // Each flag is cleared after use so it acts once; if both are set in one frame, disable
        // runs first and enable wins.
        if (disableShadows)
        {
            disableShadows = false;
            var renderers = gameObject.GetComponentsInChildren<Renderer>();
            foreach (var t in renderers)
            {
                t.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                t.receiveShadows = false;
                t.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            }
        }
        if (enableShadows)
        {
            enableShadows = false;
            var renderers = gameObject.GetComponentsInChildren<Renderer>();
            foreach (var t in renderers)
            {
                t.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                t.receiveShadows = true;
                t.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Simple;
            }
        }
    }
}
