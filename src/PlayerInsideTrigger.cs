/*
 * Marks a PlayerStats as inside while its collider overlaps this trigger, setting IsInside on
 * enter and clearing it on exit; colliders without PlayerStats are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInsideTrigger : MonoBehaviour
{
    public static List<PlayerInsideTrigger> activeInside;

   
    void OnTriggerEnter(Collider _collider)
    {
        PlayerStats stats = _collider.GetComponent<PlayerStats>();
        if (stats != null)
            stats.IsInside = true;
    }

    void OnTriggerExit(Collider _collider)
    {
        PlayerStats stats = _collider.GetComponent<PlayerStats>();
        if (stats != null)
            stats.IsInside = false;
    }
}
