// Stand-in for Unity's engine: RuntimePlatform enum.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }
}
