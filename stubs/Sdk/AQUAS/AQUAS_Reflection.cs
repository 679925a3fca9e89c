// Stand-in for the AQUAS water asset's reflection component (no reflection is rendered).
using UnityEngine;

namespace UI
{
    public class AQUAS_Reflection : MonoBehaviour { }
}
