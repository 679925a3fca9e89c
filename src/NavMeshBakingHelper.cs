/*
 * Editor helper with two context-menu actions for preparing scenes for navmesh baking. One stacks
 * copies of a prefab through MultObject. The other sorts the names of mesh renderers under a root
 * into three name lists for later inspection.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class NavMeshBakingHelper : MonoBehaviour
{
    [SerializeField]
    private MultObject _objectToGeneration;

    [SerializeField]
    private Transform _root;
    [SerializeField]
    private List<string> _markAsStatic = new List<string>();
    [SerializeField]
    private List<string> _markAsNonStatic = new List<string>();
    [SerializeField]
    private List<string> _other = new List<string>();

    [ContextMenu("GenerateNavMeshTemplate")]
    public void GenerateNavMeshTemplate()
    {
        _objectToGeneration.GenerateTemplate();
    }

    [ContextMenu("GetMeshRenderersNames")]
    public void GetMeshRenderersNames()
    {
        // Clears all three lists first, so rerunning the action replaces earlier results instead
        // of adding to them.
        _markAsStatic.Clear();
        _markAsNonStatic.Clear();
        _other.Clear();

        MeshRenderer[] renderers = _root.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer renderer in renderers)
        {
            // Names containing "LOD0" go to the static list, other "LOD" names to the non-static
            // list, and the rest to the other list; each name is stored once.
            if (renderer.name.Contains("LOD"))
            {
                if (renderer.name.Contains("LOD0"))
                {
                    if (!_markAsStatic.Contains(renderer.name))
                        _markAsStatic.Add(renderer.name);
                }
                else
                {
                    if(!_markAsNonStatic.Contains(renderer.name))
                        _markAsNonStatic.Add(renderer.name);
                }
            }
            else
            {
                if (!_other.Contains(renderer.name))
                    _other.Add(renderer.name);
            }
        }
    }

    [System.Serializable]
    public class MultObject
    {
        [SerializeField]
        private Transform _parent;
        [SerializeField]
        private GameObject _prefab;
        [SerializeField]
        private int _count;
        [SerializeField]
        private float _delta;
        [SerializeField]
        private float _scaleDelta;

        /// <summary>
        /// Places copy i at the prefab's position shifted down by i times _delta, parented to
        /// _parent.
        /// </summary>
        public void GenerateTemplate()
        {
            for (int i = 0; i != _count; i++)
            {
                var g = GameObject.Instantiate(_prefab, _prefab.transform.position + Vector3.down * i * _delta, _prefab.transform.rotation, _parent);
                // Grows the copy's scale by i times _scaleDelta of itself: with _scaleDelta 0.1,
                // copy 3 ends at 1.3 times the prefab's scale.
                g.transform.localScale += i * _scaleDelta * g.transform.localScale;
            }
        }
    }
}
