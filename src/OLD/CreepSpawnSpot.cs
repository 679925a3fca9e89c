using UnityEngine;

namespace OLD
{
    /// <summary>
    /// Parent of legacy AnimatorCreeps: the point they walk back to.
    /// </summary>
    public class CreepSpawnSpot : MonoBehaviour
    {
    }
}
