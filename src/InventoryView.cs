using UnityEngine;

/// <summary>
/// The inventory tab: a slot for each held item, made when the tab is shown and again when the inventory changes.
/// </summary>
public class InventoryView : MonoBehaviour
{
    [SerializeField] private GameObject slotPrefab;
    [SerializeField] private Transform slotsRoot;

    private void OnEnable()
    {
        DataService.OnAddItems += CreatSlots;
        CreatSlots();
    }

    private void OnDisable()
    {
        DataService.OnAddItems -= CreatSlots;
    }

    private void CreatSlots()
    {
        InventoryDB.instance.CreatingSlots<InventorySlot>(InventoryDB.inventoryDB, "InventoryDB_Record", slotPrefab, slotsRoot, 0);
    }
}
