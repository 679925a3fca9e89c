/*
 * Plays a wet-lens effect on a material: one drying pass shows the renderer, steps the normal and
 * cutout-reference textures through the spray frames, fades the "_Cutout" float, then hides the
 * renderer. The stored coroutine handle is cleared only at the end of the pass, so StartDrying
 * ignores calls while one runs.
 */
using UnityEngine;
using System.Collections;

public class AquaLens : MonoBehaviour
{
    [SerializeField]
    Material airLensMaterial;
    [SerializeField]
    Renderer _render;
    /// <summary>
    /// Set how long the lens stays wet after diving up.
    /// </summary>
    [Header("Set how long the lens stays wet after diving up.")]
    public float wetTime = 1f;
    /// <summary>
    /// Set how long the lens needs to dry.
    /// </summary>
    [Space(5)]
    [Header("Set how long the lens needs to dry.")]
    public float dryingTime = 1.5f;
    public float rundownSpeed = 72f;
    [Space(5)]
    public Texture2D[] sprayFrames;

    public Texture2D[] sprayFramesCutout;
    [SerializeField]
    bool dry;
    IEnumerator dryEnum;

    int _sprayFrameIndex;

    public AquaLens(Material airLensMaterial)
    {
        this.airLensMaterial = airLensMaterial;
    }

    void StartDrying()
    {
        if (dryEnum != null) return;
        dryEnum = Dry();
        StartCoroutine(dryEnum);
    }

    IEnumerator Dryng()
    {
        float cutout = 1;
        // This loop runs about 1.1 seconds whatever wetTime is, since wetTime only scales the
        // value sent; with wetTime 2 the cutout starts at 0.5.
        while (cutout > -0.1)
        {
            SetCutout(cutout/wetTime);
            cutout -= Time.deltaTime;
            yield return null;
        }

    }
    IEnumerator Rundown()
    {
        var frames = sprayFrames;
        for (int i = 0; i < frames.Length; i++)
        {
            // Each frame waits an equal share of dryingTime: 1.5 seconds over 10 frames gives 0.15
            // seconds per step.
            yield return new WaitForSeconds(dryingTime/sprayFrames.Length);
            NextFrame();
        }
        yield break;
    }

    IEnumerator Dry()
    {
        _render.enabled = true;
        SetCutout(1);
        yield return Rundown();

        yield return Dryng();
        dryEnum = null;
        _render.enabled = false;
        yield break;
    }

    void NextFrame()
    {
        // Once the index reaches the last slot it wraps to 0 without setting a texture;
        // sprayFramesCutout is read at the same index as sprayFrames.
        if (_sprayFrameIndex >= sprayFrames.Length - 1)
        {
            _sprayFrameIndex = 0;
            return;
        }
        airLensMaterial.SetTexture("_CutoutReferenceTexture", sprayFramesCutout[_sprayFrameIndex]);
        airLensMaterial.SetTexture("_Normal", sprayFrames[_sprayFrameIndex]);
        _sprayFrameIndex++;
    }
    void SetCutout(float value)
    {
        airLensMaterial.SetFloat("_Cutout", value);
    }
}
