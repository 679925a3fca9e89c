using System.Collections.Generic;
using GALMEZA.Patterns;
using GameItems;
using UnityEngine;

/// <summary>
/// Holds the game's databases: the player's inventory and chests (one database per save slot) and
/// the item data (items, animals, recipes). Builds the item slots of the inventory and chest panels.
/// </summary>
public class InventoryDB : Singleton<InventoryDB>
{
    private const string inventoryDbName = "ForestSurvivior_Inventory";

    private static DataService _inventoryDB;
    private static DataService _itemsDB;

    public GameObject prefabChestInventory;

    /// <summary>
    /// The inventory database of the current save slot, opened on first use.
    /// </summary>
    public static DataService inventoryDB
    {
        get { return _inventoryDB ?? (_inventoryDB = new DataService(inventoryDbName, SaveController.GlobalSaveId.ToString())); }
    }

    /// <summary>
    /// The item data database that the content manager keeps up to date.
    /// </summary>
    public static DataService itemsDB
    {
        get { return _itemsDB ?? (_itemsDB = new DataService(ContentManager.itemDataDbSaveName, string.Empty)); }
    }

    /// <summary>
    /// A game scene starts on the database of the chosen save slot; a new game, or a slot that never had
    /// one (no inventory table), gets a fresh inventory (every item, none held) and no chests.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        DisposeInventoryDb();
        if (MySingleton.isNewGame || !inventoryDB.GetAllTableNames().Contains(typeof(InventoryDB_Record).Name))
        {
            inventoryDB.CreatDatabase();
            inventoryDB.CreatDatabase<ChestDB_Record>();
            inventoryDB.CreatDatabase<ChestInfo_Record>();
        }
    }

    /// <summary>
    /// Closes the inventory database; the next use opens the one of the current save slot.
    /// </summary>
    public static void DisposeInventoryDb()
    {
        if (_inventoryDB == null) return;
        _inventoryDB.Close();
        _inventoryDB = null;
    }

    /// <summary>
    /// One slot per item the player has, under root. itemTypeFilter: ItemTypes to show, 0 for all.
    /// </summary>
    public void CreatingSlots<T>(DataService db, string tableName, GameObject prefab, Transform root, int itemTypeFilter) where T : BaseSlot
    {
        RemovingSlots(root, true);
        foreach (InventoryDB_Record record in db.GetTableData())
        {
            if (record.count > 0 && IsOfType(record.id, itemTypeFilter))
                CreateSlot<T>(prefab, root, record.id, record.count, 0);
        }
    }

    /// <summary>
    /// One slot per item kept in the chest chestId, under root. itemTypeFilter: ItemTypes to show, 0 for all.
    /// </summary>
    public void CreatingSlotsChest<T>(DataService db, string tableName, GameObject prefab, Transform root, int itemTypeFilter, int chestId) where T : BaseSlot
    {
        RemovingSlots(root, true);
        foreach (ChestDB_Record record in db.GetTableDataChest(tableName))
        {
            if (record.handlerId == chestId && record.count > 0 && IsOfType(record.id, itemTypeFilter))
                CreateSlot<T>(prefab, root, record.id, record.count, chestId);
        }
    }

    /// <summary>
    /// Clears the slots under root: back to the pool when despawn, else destroyed.
    /// </summary>
    public void RemovingSlots(Transform root, bool despawn)
    {
        foreach (Transform child in root)
        {
            if (despawn)
                SmartPool.Instance.Despawn(child.gameObject);
            else
                Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Replaces the recipes of the item database by those the server sent.
    /// </summary>
    public void PopulateNewCraftDBFromServer(List<CraftRecord> records)
    {
        itemsDB.CreatDatabase<CraftRecord>();
        itemsDB.InsertOrReplaceCache(records);
        itemsDB.Write<CraftRecord>();
        Debug.Log("Craft records from server: " + records.Count);
    }

    private static bool IsOfType(int id, int itemTypeFilter)
    {
        if (itemTypeFilter == 0) return true;
        ItemData data = BalanceManager.GetItemData(id);
        return data != null && data.CompareItemType((ItemTypes)itemTypeFilter);
    }

    private static void CreateSlot<T>(GameObject prefab, Transform root, int id, int count, int handlerId) where T : BaseSlot
    {
        T slot = SmartPool.Instance.Spawn(prefab, root, Vector3.one).GetComponent<T>();
        slot.InitializeSlot(id, count);
        slot.items[0].handlerId = handlerId;
    }
}
