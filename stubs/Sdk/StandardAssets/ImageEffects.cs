// Stand-in for Unity Standard Assets: UnityStandardAssets.ImageEffects (ColorCorrectionCurves, BlurOptimized) as plain behaviours.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : MonoBehaviour { }
    public class BlurOptimized : MonoBehaviour { }
}
