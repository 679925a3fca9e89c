// Stand-in for Unity's engine: Renderer family, MeshFilter, Mesh, LOD/LODGroup, TextMesh, ParticleSystem (state kept as set).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        int m_MaterialOwner;   // instance id of the renderer that made m_Material its own (a copy shares the original's)
        public bool enabled { get; set; } = true;
        // As in Unity, reading gives this renderer its own copy of a material it shares (a blank one if it has none).
        public Material material
        {
            get
            {
                if (m_MaterialOwner != GetInstanceID() || m_Material == null)
                {
                    m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material { name = "Default-Material (Instance)" };
                    m_MaterialOwner = GetInstanceID();
                }
                return m_Material;
            }
            set { m_Material = value; m_MaterialOwner = GetInstanceID(); }
        }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        List<float> m_Weights = new List<float>();
        public void SetBlendShapeWeight(int index, float value) { while (m_Weights.Count <= index) m_Weights.Add(0f); m_Weights[index] = value; }
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };
        public bool useWorldSpace { get; set; } = true;
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public class TrailRenderer : Renderer { }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public class LODGroup : Component
    {
        // a new group has Unity's default three empty levels
        LOD[] m_LODs = { new LOD(0.6f, new Renderer[0]), new LOD(0.3f, new Renderer[0]), new LOD(0.1f, new Renderer[0]) };
        public LOD[] GetLODs() { return (LOD[])m_LODs.Clone(); }
        public void SetLODs(LOD[] lods) { m_LODs = lods != null ? (LOD[])lods.Clone() : new LOD[0]; }
        public void RecalculateBounds() { }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class ParticleSystem : Component
    {
        // plays once: alive for Unity's default duration (5 s) plus particle lifetime (5 s), counted from the first query
        float m_Start = -1f;
        public bool IsAlive(bool withChildren)
        {
            if (m_Start < 0f) m_Start = Time.time;
            return Time.time - m_Start < 10f;
        }
    }
}
