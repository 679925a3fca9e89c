using System;
using GameItems;
using UnityEngine;

/// <summary>
/// Tap handling out of attack mode: a tap on a pickable item within reach picks it up.
/// </summary>
public class InteractionController : MonoBehaviour
{
    public static InteractionController instance;

    public event Action<DB_Core> ItemPickuped;

    [SerializeField]
    private float reach = 5f;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// UserControl's tap at the screen position pos.
    /// </summary>
    public static void OnClick(Vector3 pos)
    {
        if (!instance || !Camera.main) return;

        RaycastHit hit;
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, instance.reach)) return;

        DB_Core item = hit.collider.GetComponentInParent<DB_Core>();
        if (item == null || !item.canInteract) return;

        item.Use();
        if (!(item is DB_Chest) && instance.ItemPickuped != null)
            instance.ItemPickuped(item);
    }
}
