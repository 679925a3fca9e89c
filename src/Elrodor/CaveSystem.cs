/*
 * Edit-mode component that only declares fields: a nearest cave, the transforms to update, and a
 * tag that defaults to CSystem.
 */
using UnityEngine;

namespace Elrodor
{
    [ExecuteInEditMode]
    public class CaveSystem : MonoBehaviour
    {
        public Transform nearestCave;
        public Transform[] transformsToUpdate;
        public string Tag = "CSystem";
        Transform thisTransform;
    }
}
