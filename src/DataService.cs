/*
 * Keeps the game's SQLite inventory and chest data in memory and writes it back when asked. On
 * first use the database file is copied into persistent storage, and a connection is then opened
 * on that path with the ID appended. The rows of each record type are loaded once into a cached
 * list. The add, remove and chest methods edit those lists in place and raise inventory events.
 * Nothing reaches the file until Write or WriteAll runs INSERT OR REPLACE, except SetDurability,
 * CreatDatabase and Delete, which go straight to the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameItems;
using SQLite4Unity3d;
using UnityEngine;

/// <summary>
/// Services provider, write\read "raw" requests
/// </summary>
public class DataService
{
    public SQLite4Unity3d.SQLiteConnection _connection;
    /// <summary>
    /// Limit on inventory records with a nonzero count; AddItem(id, count) refuses an id that is
    /// not yet held once this many exist.
    /// </summary>
    public static int inventoryCapacity = 1000;
    /// <summary>
    /// Path of the copied database file, without the ID suffix that the connection adds.
    /// </summary>
    public string dbPath { get; private set; }

    public static string SetDataBasePath(string DatabaseName)
    {
         var dbPath = string.Format(@"{0}/{1}", Application.persistentDataPath, DatabaseName);

        // The copy happens only when the file is missing, so an existing file in persistent
        // storage is never overwritten by the packaged one.
        if(!System.IO.File.Exists(dbPath))
        {
            Debug.Log("Database not in Persistent path");
			// Reads the packaged database out of the application archive through a jar URL and
			// spins until the request finishes, blocking the calling thread meanwhile.
			var loadDb = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DatabaseName);
			while (!loadDb.isDone) { }
			System.IO.File.WriteAllBytes(dbPath, loadDb.bytes);

            Debug.Log("Database written");
        }
        return dbPath;
    }

    public DataService(string DatabaseName, string ID )
    {
        dbPath = SetDataBasePath(DatabaseName);
        // Opens dbPath with ID appended: dbPath ".../inv.db" and ID "2" open ".../inv.db2". The
        // Create flag lets SQLite make that file if it is absent.
        _connection = new SQLiteConnection(dbPath + ID, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite);
        Debug.Log("Final PATH: " + dbPath + ID);
        
    }

    public void Close()
    {
        _connection.Close();
    }

    /// <summary>
    /// One list per record type, stored as object and keyed by Type; lists handed out by the
    /// methods below are these same instances.
    /// </summary>
    private Dictionary<Type, object> chachedTables = new Dictionary<Type, object>();

    /// <summary>
    /// Loads all rows of T from the connection on the first request and caches them. If loading
    /// throws, the error is logged and an empty list is cached, so this does not return null.
    /// Callers get the cached instance, so their edits change the cache directly.
    /// </summary>
    private List<T> GetTableLocal<T>() where T: new()
    {
        var type = typeof(T);
        var table = GetObjectByType(type);
        if (table == null)
        {
            try
            {
                chachedTables.Add(type, _connection.Table<T>().ToList());
                table = GetObjectByType(type);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        if (table == null)
        {
            chachedTables.Add(type, new List<T>());
            table = GetObjectByType(type);
        }

        return table as List<T>;
    }

    private object GetObjectByType(Type type)
    {
        object table;
        if (chachedTables.TryGetValue(type, out table))
        {
            return table;
        }
        return null;
    }
    /// <summary>
    /// Static, so it is shared by every DataService; the empty initial delegate lets it be invoked
    /// with no subscribers.
    /// </summary>
    public static event System.Action OnAddItems = delegate { };

    /// <summary>
    /// Merges the records into the cached inventory by id, then raises OnAddItems once and
    /// OnItemRefresh once per record, passing the record's own count (the delta) rather than the
    /// new total.
    /// </summary>
    public void AddItems<T>(InventoryDB_Record[] items) where T:InventoryDB_Record
    {
        
        var inventory = GetTableLocal<InventoryDB_Record>();

        if (inventory == null)
        {
            Debug.LogError("(table == null)");
            return;
        }

        // In creative mode negative counts are clamped to zero before merging, so removals leave
        // stacks unchanged.
        if (MySingleton.isCreative)
        {
                foreach (var t in items)
                {
                    if (t.count < 0)
                    {
                        t.count = 0;
                    }                    
                }
        }
        foreach (var i in items)
        {
            if (i == null)
            {
                Debug.LogError("(i == null)");
                continue;
            }

            // Matching is by id only; a record with a new id is added as that object itself rather
            // than a copy.
            var nowItem = inventory.FirstOrDefault(x => x.id == i.id);

            if (nowItem == null)
            {
                inventory.Add(i); // New item
            }
            else
            {
                // Counts add, so a held count of 3 and an incoming -2 leave 1; a stack can also
                // reach zero and stay in the list.
                nowItem.count += i.count;
                
            }
        }
        
        // The list is already the cached instance, so this only re-stores it; the data is still
        // unsaved until Write or WriteAll.
        InsertOrReplaceCache(inventory);
        OnAddItems(); // Event

        foreach (var t in items)
        {
            GameEvents.EventManager.Instance.OnItemRefresh(t.id, t.count);
        }

    }

    public void AddItems<T>(Item[] items) where T : InventoryDB_Record
    {

          // Converts each Item into a new inventory record that copies its name, count and id,
          // then uses the record-based merge.
          InventoryDB_Record[] newItems = new InventoryDB_Record[items.Count()];
        for (int i = 0; i < items.Count(); i++)
        {
            newItems[i] = new InventoryDB_Record()
            {
                name = items[i].name,
                count = items[i].count,
                id = items[i].id
            };
        }
        AddItems<T>(newItems);
    }
    /// <summary>
    /// Add/remove item into current inventory
    /// </summary>
    public bool AddItem(InventoryDB_Record record)
    {
        // Goes through the merge with no capacity check, then raises OnItemAdded; the return value
        // is false in every case.
        AddItems<InventoryDB_Record>(new InventoryDB_Record[] { record });

        GameEvents.EventManager.Instance.OnItemAdded(record.id);
        return false;
    }

    public bool AddItem(int id, int count, bool dropIfFull = true)
    {
        System.Collections.Generic.List<InventoryDB_Record> inventory = GetTableLocal<InventoryDB_Record>();
        System.Collections.Generic.List<InventoryDB_Record> nonEmptyRecords = inventory.Where(x => x.count != 0).ToList();
        var existing = nonEmptyRecords.FirstOrDefault(x => x.id == id);

        // Allowed when below capacity, for any removal (negative count), or when the id already
        // has a nonzero stack. With 1000 non-empty records, adding 2 of id 7 succeeds if id 7
        // holds 4, but shows "Inventory full" if id 7 is not held.
        if (nonEmptyRecords.Count < inventoryCapacity || count < 0 || (existing != null && existing.count != 0))
        {
            // Creative mode ignores zero and negative counts, so RemoveItem has no effect there.
            if (count <= 0 && MySingleton.isCreative)
            {
                return false;
            }

            if (count == 0)
            {
                Debug.LogWarning("DTS: Try to add ZERO id: " + id);
                return false;
            }

            Item item = new Item
            {
                count = count,
                id = id
            };
            List<Item> list = new List<Item>();
            list.Add(item);
            AddItems<InventoryDB_Record>(list.ToArray());
            GameEvents.EventManager.Instance.OnItemAdded(id);
            return true;
        }
        else
        {
            TipsController.instance.LocalizeAndSet("Inventory full");
            return false;
    }
}

    /// <summary>
    /// Add items to selected chest
    /// </summary>
    /// <param name="id"></param>
    /// <param name="count"></param>
    /// <param name="handlerId"></param>
    /// <param name="capacity"></param>
    public void AddItemToChest(int id, int count, int handlerId, int capacity = 0)
    {
        // Same rules as AddItem: creative ignores non-positive counts, and a zero count is always
        // ignored.
        if (count <= 0 && MySingleton.isCreative)
        {
            return;
        }

        if (count == 0)
        {
            return;
        }

        
        // GetRecordChest returns the cached object, so the += below already updates the cache;
        // only a new record from SetRecordChest is detached.
        ChestDB_Record tempRecord = GetRecordChest(id, handlerId);
        if (tempRecord == null) tempRecord = SetRecordChest(id); // if record not found, create new

        tempRecord.count += count; // add count
        tempRecord.handlerId = handlerId;
        // Records are keyed by item and chest, e.g. item 12 in handler 3 gives "12_3".
        tempRecord.keyString = id + "_" + handlerId;

        List<ChestDB_Record> chestTable = GetTableLocal<ChestDB_Record>();

        foreach (var item in chestTable)
        {
            Debug.Log("item name = " + item.name +  "   table item count = " + item.count);
        }

        if (chestTable.Exists(record => record.keyString == tempRecord.keyString)) // One and the same items
        {
            // For an existing key this writes back the same total that was added above.
            chestTable.FirstOrDefault(record => record.keyString == tempRecord.keyString).count = tempRecord.count; // Replace current item count
        }
        else
        {
            chestTable.Add(tempRecord); // Create new item
        }
        InsertOrReplaceCache(chestTable);
    }

    /// <summary>
    /// Appends chest metadata without checking for a duplicate id; DB_Chest.PlaceChest looks for a
    /// free id before calling this.
    /// </summary>
    public void AddChestDB(int chestID, int capacity)
    {
        ChestInfo_Record chestRecord = new ChestInfo_Record();
        chestRecord.id = chestID;
        chestRecord.capacity = capacity;
        List<ChestInfo_Record> list = GetTableLocal<ChestInfo_Record>();
        list.Add(chestRecord);

        InsertOrReplaceCache(list);
    }
    public void ChangeItem(InventoryDB_Record itemDelta)
    {
        // On a missing key FirstOrDefault yields a default pair whose Value is null, which means
        // the inventory was never loaded.
        var item = chachedTables.FirstOrDefault(x => x.Key == typeof (InventoryDB_Record));

        if (item.Value == null)
        {
            Debug.LogError("Item dont exist " + itemDelta.GetType().Name);
        }
        else
        {
            var itemList = item.Value as List<InventoryDB_Record>;
            if (itemList == null)
            {
                Debug.Log("Cant cast to InventoryDB_Record");
                
                return;
            }
            // Replaces every cached record with this id by the given object, leaving counts as
            // they are on that object.
            itemList.RemoveAll(x => x.id == itemDelta.id);
            itemList.Add(itemDelta);
        }
       

    }


    /// <summary>
    /// Stores the list as the cache entry for T, replacing any previous list; memory only.
    /// </summary>
    public void InsertOrReplaceCache<T>(List<T> newTable) where T : new()
    {
        Debug.Log("TABLE TO INSERT COUNT = " + newTable.Count);

        var cache = chachedTables.FirstOrDefault(x => x.Key == typeof(T));
        if (cache.Value == null)
        {
            chachedTables.Add(typeof(T), newTable);
        }
        else
        {
            chachedTables[typeof(T)] = newTable;
        }
    }

    public void WriteAll()
    {
        foreach (var table in chachedTables)
        {
            IList list = (IList)table.Value;
            // Each cached list is saved with INSERT OR REPLACE, which only inserts or overwrites
            // rows and never deletes any.
            _connection.InsertAll(list, "OR REPLACE");
        }
    }

    public void Write<T>() where T:new()
    {
        List<T> table = GetTableLocal<T>();
        _connection.InsertAll(table, "OR REPLACE");
    }

    public List<T> GetTable<T>() where T:new()
    {
        // Returns the first cached value that casts to List<T>, whatever its key, and loads from
        // the connection when none does.
        var nowTable = chachedTables.FirstOrDefault(x => x.Value as List<T> != null).Value;

        if (nowTable == null)
        {
            nowTable = GetTableLocal<T>();
        }
        return nowTable as List<T>;
    }
    public void SetDurability(int id, int value)
    {
        // Changes the cached record and writes that single row at once, without waiting for
        // WriteAll.
        var itemRecord = GetRecord(id);
        itemRecord.durability = value;
        _connection.InsertOrReplace(itemRecord);
    }

    public List<string> GetAllTableNames()
    {
        // Lists the table names of both the main and the temporary schema, sorted; each row is
        // read into an inventory record only to carry its name column.
        var allItems = _connection.Query<InventoryDB_Record>("SELECT name FROM (SELECT * FROM sqlite_master UNION ALL   SELECT * FROM sqlite_temp_master) WHERE type = 'table' ORDER BY name");

        return allItems.Select(ir => ir.name).ToList();
    }

    public void CreatDatabase()
{
     Debug.Log("Creating New Database");

        // Rebuilds the inventory table directly on the connection, bypassing the cache.
        _connection.DropTable<InventoryDB_Record>();
        _connection.CreateTable<InventoryDB_Record>();


        int startCount = 0;

        if (MySingleton.isCreative)
        {
            startCount = 900;
        }

        // Seeds one row per item definition in InventoryDB.itemsDB, with count 0, or 900 in
        // creative mode.
        InventoryDB_Record[] items = InventoryDB.itemsDB.GetTable<ItemDataDB>().Select(t => new InventoryDB_Record {id = t.id, name = t._typeItem, count = startCount}).ToArray();


        _connection.InsertAll(items);

    }

    public void CreatDatabase<T>()
    {
        _connection.DropTable<T>();
        _connection.CreateTable<T>();
    }

    public void Delete<T>(T item)
    {
        _connection.Delete(item);
    }

    public void RemoveItem(int id, int count)
    {
        // A removal is an add with the count negated, so it passes the capacity check.
        AddItem(id, -count);
    }

    public InventoryDB_Record GetRecord(int ID)
    {
        return GetTableLocal<InventoryDB_Record>().FirstOrDefault(rec => rec.id == ID);
    }

    public ChestDB_Record GetRecordChest(int ID, int handlerId)
    {
        return GetTableLocal<ChestDB_Record>().FirstOrDefault(record => record.keyString == ID + "_" + handlerId);
    }

    /// <summary>
    /// Builds an unsaved record whose name is the AllItems enum name of ID; the caller sets count,
    /// handler and key.
    /// </summary>
    public ChestDB_Record SetRecordChest(int ID)
    {
        ChestDB_Record rec = new ChestDB_Record();
        AllItems item = (AllItems)ID;
        rec.id = ID;
        rec.name = item.ToString();
        return rec;
    }

    public List<InventoryDB_Record> GetTableData()
    {
        return GetTableLocal<InventoryDB_Record>();
    }

    /// <summary>
    /// The tableName argument does not affect the result; the cached chest list is always returned.
    /// </summary>
    public List<ChestDB_Record> GetTableDataChest(string tableName)
    {
        return GetTableLocal<ChestDB_Record>();
    }
    private TableQuery<InventoryDB_Record> cachedTable;

}
