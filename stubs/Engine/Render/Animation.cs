// Stand-in for Unity's engine: legacy Animation and AnimationClip (the clip played is kept).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip() { }   // blank placeholder (Resources.Load)
    }

    public class Animation : Behaviour
    {
        string m_Playing;
        public bool Play(string animation) { m_Playing = animation; return true; }
        public bool IsPlaying(string name) { return name != null && name == m_Playing; }
    }
}
