/*
 * Provides static access to game balance data: item and animal records looked up by id in
 * InventoryDB tables, and shop and item-source lists of Resource entries read from XML. The shop
 * and source lists are cached in static fields. Each getter first tries the copy in the persistent
 * data folder. If that yields nothing, it starts a one-time coroutine on ContentManager.Instance
 * that reads the StreamingAssets copy and fills the cache when it finishes, so callers can see
 * null until then. Extension methods turn drop and inventory records into Item objects, and nested
 * serializable classes describe resources, their drops and simple tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public static class BalanceManager
{
    /// <summary>
    /// Cache of the animal table. Only GetAnimalData fills it, so animalsDB returns null until
    /// GetAnimalData has run once.
    /// </summary>
    private static List<BeastRecord> _animalsDb;
    /// <summary>
    /// Holds the coroutine that reads the source list from StreamingAssets; while it is non-null,
    /// SourceBalance will not start a second read.
    /// </summary>
    private static System.Collections.IEnumerator _sourceBalanceLoading;
    /// <summary>
    /// Builds a fresh list from the item table on every call and searches it in order. It returns
    /// the first record whose id matches; otherwise it logs an error and returns null, so callers
    /// must handle a null result.
    /// </summary>
    public static GameItems.ItemData GetItemData(int id)
    {
        var table = InventoryDB.itemsDB.GetTable<GameItems.ItemDataDB>().ToList();
        for (int i = 0; i < table.Count; i++)
        {
            if (table[i].id == id)
            {
                return table[i];
            }
        }
        Debug.LogError("itemdataDB table Doesnt contains item by id: " + id);
        return null;
    }
    /// <summary>
    /// Casts the enum member to its underlying int and uses that as the id, so enum values must
    /// equal table ids.
    /// </summary>
    public static GameItems.ItemData GetItemData(GameItems.AllItems item)
    {
        return GetItemData((int)item);
    }

    /// <summary>
    /// Copies name, count and id from each inventory record into a new Item. Rate is always set to
    /// 1 because these records carry no drop chance. An empty input list gives an empty result
    /// list.
    /// </summary>
    public static List<Item> ToItems(this List<GameItems.InventoryDB_Record> drops)
    {
        Item[] items = new Item[drops.Count];
        for (int i = 0; i < drops.Count; i++)
        {
            items[i] = new Item();
            items[i].name = drops[i].name;
            items[i].count = drops[i].count;
            items[i].id = drops[i].id;
            items[i].rate = 1;
        }
        return items.ToList();
    }

    public static List<BeastRecord> animalsDB
    {
        get
        {
            return _animalsDb;
        }
    }
    public static BeastRecord GetAnimalData(int id)
    {
        // Reloads the whole animal table into the cache on every lookup, which also refreshes what
        // animalsDB returns.
        _animalsDb = InventoryDB.itemsDB.GetTable<BeastRecord>();
        for (int i = 0; i < _animalsDb.Count; i++)
        {
            if (id == _animalsDb[i].id)
            {
                return _animalsDb[i];
            }
        }
        Debug.LogError("AnimalDb Doesnt contains animal by id: " + id);
        return null;
    }

    /// <summary>
    /// Each element goes through the implicit Drops-to-Item conversion, so every entry costs one
    /// name-to-id lookup; the result is the same as Drops.getItems.
    /// </summary>
    public static Item[] ToItems(this Drops[] drops)
    {
        Item[] items = new Item[drops.Length];
        for (int i = 0; i < drops.Length; i++)
        {
            items[i] = drops[i];
        }
        return items;
    }
    /// <summary>
    /// List form of the array overload, with the same per-element conversion.
    /// </summary>
    public static Item[] ToItems(this List<Drops> drops)
    {
        Item[] items = new Item[drops.Count];
        for (int i = 0; i < drops.Count; i++)
        {
            items[i] = drops[i];
        }
        return items;
    }

    /// <summary>
    /// Cached shop list; once it is set, ShopBalance returns it at the top of the getter without
    /// reading any file.
    /// </summary>
    private static List<Resource> _shopBalance;
    /// <summary>
    /// Only set to true in this class and never reset, so the StreamingAssets read is started at
    /// most once.
    /// </summary>
    private static bool _shopBalanceLoading;
    public static List<Resource> ShopBalance
    {
        get
        {
            if (_shopBalance != null)
                return _shopBalance;
            // While the cache is empty, the persisted copy is read again on each call; a missing
            // or empty result falls through to the StreamingAssets copy.
            List<Resource> shops = GALMEZA.Patterns.Base.XmlSerial.ReadXml<List<Resource>>(Application.persistentDataPath + "/_shop.xml");

            if (shops != null && shops.Count > 0)
            {
                _shopBalance = shops;
            }
            else if (!_shopBalanceLoading)
            {
                _shopBalanceLoading = true;   // the StreamingAssets copy loads once; the getter answers null until then
                // The callback runs when the coroutine completes, so this same call may still find
                // the cache empty.
                ContentManager.Instance.StartCoroutine(GALMEZA.Patterns.Base.GetFileInStreamingAssets(Application.streamingAssetsPath + "/_shop.xml", (data) =>
                {
                    _shopBalance = GALMEZA.Patterns.Base.XmlSerial.GetObjectFromXML<List<Resource>>(data);
                }));
                // The warning appears only when the persisted file parsed into an empty list, not
                // when ReadXml returned null.
                if (shops != null && shops.Count == 0)
                {
                    Debug.LogWarning("ShopBalance not found");
                }
            }
            // Still null while the StreamingAssets read is pending.
            if (_shopBalance == null)
                return null;
            // Rewrites each English name into its localized form using plain substring
            // replacements. Calls that find the cache already set return at the top of the getter,
            // so a list is rewritten only on the call that reaches this point with it loaded.
            // Order matters: longer names come before names they contain. For example, "Cane
            // Fishing Rod" is replaced whole before "Cane" runs, and "Wooden Doorway" before
            // "Wooden Door", so the shorter pattern finds no match inside them.
            for (int i = 0; i < _shopBalance.Count; i++)
            {
                // Logs each name before it is rewritten.
                Debug.Log("###:S:" + _shopBalance[i].Name);
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Stone Spear", "临时石矛");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Wooden Arrows", "临时木箭");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Wooden Mace", "木制权杖");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Bone Mace", "临时骨锤");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Stone Machete", "临时石弯刀");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Mallet", "临时木槌");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Stone Knife", "临时石刀");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Bone Knife", "临时骨刀");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Bone Axe", "临时骨斧");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Bone Pickaxe", "临时骨头镐");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Bone Machete", "临时骨弯刀");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Bone Hammer", "临时骨锤");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Bone Spear", "临时骨矛");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Bone Bow", "临时骨弓");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Stone Axe", "临时石斧");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Wooden Bow", "临时木弓");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Makeshift Stone Pickaxe", "临时石镐");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Torch", "火炬");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Simple Hood", "简易风帽");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Simple Armor", "简单装甲");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Simple Gloves", "简单的手套");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Simple Pants", "简单的裤子");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Leather Boots", "皮靴");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Leather Gloves", "皮手套");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Leather Pants", "皮裤");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Leather Helmet", "皮头盔");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Leather Hood", "皮革风帽");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Leather Jacket", "皮夹克");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Joiner's Workshop", "木工车间");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Cooking Oven", "烹饪烤箱");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Cutter", "石材切割机");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Smithy", "铁匠铺");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Bed", "床");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Cane Doorway", "藤条门");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Rag Door", "破布门");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Bungalow Roof", "平房屋顶");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Cane Window", "藤条窗");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Robinson Tent", "罗宾逊帐篷");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Cane Floor", "竹地板");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Cane Wall", "竹墙");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Foundation", "木基");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Floor", "木地板");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Window", "木窗");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Wall", "木墙");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Doorway", "木门");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Monopitch Roof", "木制单点屋顶");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Door", "木门");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Stairs", "木阶梯");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wooden Doublepitch Roof", "木双层屋顶");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Foundation", "石材基础");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Doorway", "石门");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Stairs", "石梯");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Window", "石窗");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Floor", "石地板");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Wall", "石墙");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Tiled Monopitch Roof", "瓦单点屋顶");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Tiled Doublepitch Roof", "双层瓦屋顶");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Carpet", "地毯");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Campfire", "篝火");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Boat", "船");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Rope", "绳子");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Hook", "钩子");
                // Runs after every "Leather ..." phrase above, so it only changes occurrences of
                // Leather that are still untranslated.
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Leather", "皮衣");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wool", "羊毛");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wood Plank", "木板");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Sewings", "缝纫");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Cloth", "布");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Block", "石块");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone Plate", "石板");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Clean Bone", "干净的骨头");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Roof Tile", "屋瓦");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Omni-Purpose Workbench", "万能工作台");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Meat", "肉");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Apple", "苹果");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Mushroom", "蘑菇");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stick", "木棒");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Leaves", "树叶");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Fiber", "纤维");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Cane Fishing Rod", "竹制钓鱼竿");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Cane", "竹竿");
                // Single-word materials come near the end, so phrases that contain them, such as
                // "Wood Plank" or "Stone Block", have already been replaced.
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Wood", "木头");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Stone", "石头");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Clay", "粘土");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Hide", "隐蔽处");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Fur", "毛皮");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Bone", "骨头");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Claw", "爪子");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Lard", "猪油");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Feather", "羽毛");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Bucket", "铲斗");
                _shopBalance[i].Name = _shopBalance[i].Name.Replace("Log", "原木");
            }

            return _shopBalance;
        }
        // An assignment only takes effect in multiplayer. Otherwise the value is dropped without
        // notice, and the getter keeps its own loading path.
        set
        {

            if (MySingleton.isMultiplayer)
            {
                _shopBalance = value;
            }
        }
    }




    /// <summary>
    /// Cached item-source list searched by GetItemRes. It loads the same way as the shop list but
    /// without renaming.
    /// </summary>
    private static List<Resource> _sourceBalance;
    public static System.Collections.Generic.List<BalanceManager.Resource> SourceBalance
    {
        get
        {
            if (_sourceBalance != null)
                return _sourceBalance;
            // This path has no file extension, unlike the shop file; the StreamingAssets read
            // below uses the same name.
            var sources = GALMEZA.Patterns.Base.XmlSerial.ReadXml<List<Resource>>(Application.persistentDataPath + "/_ItemSources");
            if (sources != null&&sources.Count>0)
            {
                _sourceBalance = sources;
            }
            else
            {
                // The stored enumerator marks the read as started. It is never cleared in this
                // class, so the read is tried at most once.
                if (_sourceBalanceLoading == null)
                {

                    Debug.Log("sourceBalanceEnuml");
                    _sourceBalanceLoading = GALMEZA.Patterns.Base.GetFileInStreamingAssets(Application.streamingAssetsPath + "/_ItemSources", (data) =>
                    {
                        Debug.Log("_sourceBalance");
                        _sourceBalance = GALMEZA.Patterns.Base.XmlSerial.GetObjectFromXML<List<Resource>>(data);
                    });
                    ContentManager.Instance.StartCoroutine(_sourceBalanceLoading);
                }
                if (sources != null && sources.Count == 0)
                {
                    Debug.LogWarning("ItemSources not found");
                }
            }
            return _sourceBalance;
        }
        set
        {
            // Same multiplayer-only rule as the ShopBalance setter.
            if (MySingleton.isMultiplayer)
            {
                _sourceBalance = value;
            }
        }
    }
    /// <summary>
    /// Returns the first source whose Id matches and throws if none does. While SourceBalance is
    /// still null, FirstOrDefault throws ArgumentNullException instead of the message below.
    /// </summary>
    public static Resource GetItemRes(int sourceId)
    {
        var res = SourceBalance.FirstOrDefault(x => x.Id == sourceId);
        if (res == null)
            throw new Exception(string.Format("[Balance Manager] Cant find source with ID = {0}", sourceId));
        return res;
    }
    /// <summary>
    /// Matches by name after removing every space, so "Stone Axe" becomes "StoneAxe"; stored Names
    /// must therefore be written without spaces, and the comparison is case-sensitive. Unlike the
    /// id overload, it returns null while the list is missing or empty and throws only when a
    /// loaded list has no match. Each SourceBalance access goes through the getter, which rereads
    /// the persisted file while the cache is null.
    /// </summary>
    public static Resource GetItemRes(string sourceName)
    {
        sourceName = new string(sourceName.Where(ch => ch != ' ').ToArray());
        if (SourceBalance == null || SourceBalance.Count == 0)
        {
            return null;
        }
        var res = SourceBalance.FirstOrDefault(x => x != null && x.Name == sourceName);
        if (res == null)
            throw new Exception(string.Format("[Balance Manager] Cant find source with NAME = {0}", sourceName));
        return res;
    }
    /// <summary>
    /// Replaces the shop cache directly from XML text, skipping both the setter's multiplayer check
    /// and the getter's renaming.
    /// </summary>
    private static void SetShopBalance(string data)
    {
        _shopBalance = GALMEZA.Patterns.Base.XmlSerial.GetObjectFromXML<List<Resource>>(data);
    }

    /// <summary>
    /// One entry of the shop or item-source list. GetItemRes searches by Id and Name, and files
    /// holds the drops that the ToItems helpers and the implicit operator turn into Items.
    /// </summary>
    [Serializable, UnityEngine.SerializeField]
    public class Resource
    {
        public int Id;
        public bool AddMultiplierToName;
        public int AddType = 0;
        public string Name = "name";
        public string LocalizationKey = string.Empty;
        public string Type = "Tree";

        public int HP = 100;
        public int DropPeriod = 20;
        public int DropsPerObj = 5;
        public List<Drops> files = new List<Drops>();
        public Resource() { }

        public override string ToString()
        {
            return string.Format("ID {0}, NAME {1}, HP {2}", Id, Name, HP);
        }
    }

    /// <summary>
    /// One drop entry: Cnt items named Item, with chance Percent. The defaults are a count of 0 of
    /// "Cane" with Percent 1.
    /// </summary>
    [Serializable, UnityEngine.SerializeField]
    public class Drops
    {

        public int Cnt;
        public string Item = "Cane";
        public float Percent = 1;

        public Drops()
        {

        }
       /// <summary>
       /// Builds an Item from the drop, resolving its numeric id from the item name through
       /// DB_Core.NameToId. Percent carries over as rate, unlike the inventory-record ToItems,
       /// which fixes rate at 1.
       /// </summary>
       public static implicit operator Item(Drops drops)
        {
            Item item = new Item();
            item.name = drops.Item;
            item.count = drops.Cnt;
            item.id = GameItems.DB_Core.NameToId(drops.Item);
            item.rate = drops.Percent;
            return item;
        }

        /// <summary>
        /// Array conversion identical to the ToItems extension on Drops[].
        /// </summary>
        public static Item[] getItems(Drops[] drops)
        {
            Item[] items = new Item[drops.Length];
            for (int i = 0; i < drops.Length; i++)
            {
                items[i] = drops[i];
            }
            return items;
        }
    }

    /// <summary>
    /// Named table holding a list of Fields rows; the parameterless constructor leaves tableName at
    /// its default "test".
    /// </summary>
    [Serializable]
    public class DatabaseStuct
    {
        public string tableName = "test";
        public List<Fields> fields = new List<Fields>();
        public DatabaseStuct()
        {

        }
        public DatabaseStuct(string tablename)
        {
            this.tableName = tablename;
        }


    }


    /// <summary>
    /// One row of id, name and count; ToString prints all three, for example "id = 3 , name = Rope
    /// ,count = 1".
    /// </summary>
    [Serializable]
    public class Fields
    {
        public int id = 0;
        public string name = "test";
        public int count = 1;

        public Fields()
        {


        }
        public override string ToString()
        {
            return string.Format("id = {0} , name = {1} ,count = {2}", id, name, count);
        }
    }
}
