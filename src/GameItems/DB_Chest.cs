/*
 * Chest object that opens and closes on click and builds its item list from the shared chest table
 * of the inventory data service. Opening raises the chest-open event with this object and reloads
 * the rows whose handlerId equals chestId; closing raises it with null. A new chest takes a free
 * id and registers it with its capacity, while a loaded one parses its saved id. A chest-refresh
 * event copies the list of the chest passed in into every enabled chest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameItems
{
    public class DB_Chest : DB_Core, PlaceAble
    {
        public static string inventoryTableName = "InventoryDB_Record";
        public static string chestTableName = "ChestDB_Record";
        public static string chestInfoTableName = "ChestInfo_Record";
        public SQLite4Unity3d.SQLiteConnection _connection;
        public static DataService inventoryDB;
        public List<Item> itemsListChest;
        [SerializeField]
        private Slider countSlider;
        public int capacity;
        private GameObject tempSlot;
        public bool isOpen;
        public int chestId = 1;

        public DB_Chest() : base(new int[0])
        {
        }

        /// <summary>
        /// Subscribing only while enabled keeps disabled or destroyed chests from receiving
        /// refreshes.
        /// </summary>
        private void OnEnable()
        {
            GameEvents.EventManager.Instance.onChestRefresh += ChestRefresh;
        }

        private void OnDisable()
        {
            GameEvents.EventManager.Instance.onChestRefresh -= ChestRefresh;
        }

        private void ChestRefresh(DB_Chest db_ch)
        {
            itemsListChest = db_ch.itemsListChest;
        }

        public override void Use()
        {
            if (!isOpen)
            {
                GameEvents.EventManager.Instance.OnChestOpen(gameObject);
                ReFillItemsList();
            }
            else
            {
                GameEvents.EventManager.Instance.OnChestOpen(null);
            }
            // Toggled after the event, so isOpen records whether the last event announced this
            // chest.
            isOpen = !isOpen;
        }

        private void OnMouseDown()
        {
            Use();
        }

        public void PlaceChest(string chestInfo = null)
        {
            // New id
            if (chestInfo == null)
            {
                // Probes upward from the instance id until no ChestInfo record uses it; if 500 is
                // taken, 501 is tried next, and so on.
                chestId = GetInstanceID();

                while (CheckChestIdExist(chestId))
                {
                    chestId++;
                }
                InventoryDB.inventoryDB.AddChestDB(chestId, capacity);
            }
            else
            {
                // int.Parse throws on a string that is not numeric.
                chestId = int.Parse(chestInfo);
            }
            isPickupAble = true;
        }

        private void ReFillItemsList()
        {
            itemsListChest = new List<Item>();
            foreach (var t in InventoryDB.inventoryDB.GetTableDataChest(chestTableName))
            {
                if (t.handlerId == chestId)
                {
                    // Rows with zero or negative counts are skipped, so emptied stacks do not
                    // show.
                    if (t.count <= 0) continue;
                    ItemData itemDta = BalanceManager.GetItemData(t.id);
                    var newItem = new Item
                    {
                        id = t.id,
                        handlerId = chestId,
                        count = t.count
                    };
                    itemsListChest.Add(newItem);

                }
            }
        }

        private bool CheckChestIdExist(int chestId)
        {
            foreach (var t in InventoryDB.inventoryDB.GetTable<ChestInfo_Record>())
            {
                if (chestId == t.id) return true;
            }
            return false;
        }

        public void Place(bool isFromSave = false)
        {
            // Only fresh placements get a new id here; the save path leaves chestId unchanged.
            if (!isFromSave) PlaceChest();
        }
    }
}
