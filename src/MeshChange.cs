using UnityEngine;

namespace AI
{
    /// <summary>
    /// Shows a damaged look of a source as its health falls: meshes go from whole to most damaged.
    /// </summary>
    public class MeshChange : MonoBehaviour
    {
        [SerializeField]
        private Mesh[] meshes;

        /// <summary>
        /// percents: health left, 0..1.
        /// </summary>
        public void UpdateMesh(float percents)
        {
            if (meshes == null || meshes.Length == 0) return;
            int index = Mathf.Clamp((int)((1f - percents) * meshes.Length), 0, meshes.Length - 1);
            GetComponent<MeshFilter>().mesh = meshes[index];
        }
    }
}
