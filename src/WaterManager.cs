/*
 * Exposes an inspector-assigned array of GameItems.DB_Core entries and has no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterManager : MonoBehaviour
{
    [SerializeField]
    private GameItems.DB_Core[] waters;
}
