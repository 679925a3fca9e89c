/*
 * Each LateUpdate reads the player animator's "ItemBlend" float and scales it to blend shape 0 of
 * the bow mesh. Example: 0.5 × 100 × 0.8 max percent gives weight 40.
 */
using GALMEZA.Patterns;
using UnityEngine;

namespace Animations.BlendShapes
{
    public class BowBlendShapeDrive : MonoBehaviour
    {
        [SerializeField] private SkinnedMeshRenderer _skinnedMesh;

        private float _blendWeight;

        [SerializeField, Range(0, 1)] private float _blendMaxPercent = 1;

        private void LateUpdate() {
            _blendWeight = Singleton<PlayerAnimator>.Instance.charMain.anim.GetFloat("ItemBlend") * 100 * _blendMaxPercent;
            _skinnedMesh.SetBlendShapeWeight(0, _blendWeight);
        }
    }
}
