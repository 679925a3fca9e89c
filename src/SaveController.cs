/*
 * Saves and restores the game in numbered slots under Application.persistentDataPath. Player
 * values go into a key/value Hashtable file "SaveSlot<id>"; each WriteKey, GetKey or HasKey call
 * loads that whole file through BinSaveToFile. Placed world objects go to "Location<id>" as
 * SerialObject entries, and bSaveDataBase copies the inventory database file between slots. On
 * PlayerStats.playerStart the class either activates the new-game objects or loads slot
 * GlobalSaveId. It then raises levelLoaded and autosaves to slot 0 every saveRate seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.UI;
using GameItems;
using GALMEZA.Reusable;
using UnityEngine;

public class SaveController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last SaveController to awake is the one kept here.
    /// </summary>
    public static SaveController instance;
    /// <summary>
    /// When true, SaveLocation despawns every tracked object after recording them and empties
    /// objects.
    /// </summary>
    public bool isDestroyOnSave             = false;
    public const  string     keysFileName   = "SaveSlot";
    public const  string     locationFileName = "Location";
    public static string     loadPath { get { return Application.persistentDataPath + "/"; } }

    public const    string         resoursesPath = "Items/";
    /// <summary>
    /// Placed world objects that SaveLocation records and LoadLocation rebuilds from the location
    /// file.
    /// </summary>
    public          List<GameObject> objects       = new List<GameObject>();
    public static event Action     levelLoaded;
    public static   Action         onSave;
    public static   Action<int>    onSaveID;
    public static   Action         onLoad;

    GameObject tempGO;
    string     objPath;

    public const string BACKUP_POSTFIX = "_Backup";


    /// <summary>
    /// Enabling the panel freezes time (scale 0) for both the engine and SunController. Disabling
    /// it sets both back to 1.
    /// </summary>
    public        void          GameOver(bool enabled){
        GoogleAnalyticsService.SendScreen("Tab _ GameOverPanel");
        InterfaceController.SetActive(InterfaceController.Instance.gameOverPanel,enabled);
        var state = enabled ? 0 : 1;
        Time.timeScale = state;
        SunController.SetTimeScale(state);
    }

    public static string GetPath()
    {
        return loadPath;
    }


    void Awake()
    {
        instance = this;
    }


    void OnEnable()
    {
        PlayerStats.playerStart += PlayerStart;
    }


    void OnDisable()
    {
        PlayerStats.playerStart -= PlayerStart;
    }

    void PlayerStart()
    {
        // A new game only activates the listed objects; otherwise the slot GlobalSaveId is loaded.
        // levelLoaded is raised in both cases, before the autosave loop starts.
        if (MySingleton.isNewGame)
        {
            foreach (GameObject item in activate) item.SetActive(true);
        }
        else LoadAll();
        if (levelLoaded != null) levelLoaded();

        StartCoroutine(SaveEnumerator(saveRate));
    }

    [SerializeField] public   const float saveRate = 60; //60 секунд автоматзация
    public GameObject[] activate;  //включить при новой игре
    IEnumerator SaveEnumerator(float waitTime)
    {
        yield return null;
        while(true){
            yield return new WaitForSeconds(waitTime);
            // Autosaves always target slot 0. While the game-over panel is shown a cycle is
            // skipped, but the loop keeps running.
            if(!InterfaceController.Instance.gameOverPanel.activeInHierarchy)
                SaveAll(0);
        }
    }

    [SerializeField]
    public static int GlobalSaveId;
    public void SavePlayerPosition(int saveID)
    {


        // SaveSlot displays this value. Each single-key WriteKey loads and rewrites the whole keys
        // file, so this method rewrites it once per key here, plus once for the batch below.
        WriteKey("SaveTime", DateTime.Now.ToString(), saveID);
        WriteKey("DAY_TIME", SunController.GetDayTime().ToString(),saveID);

        WriteKey("isCreative", MySingleton.isCreative, saveID);
        WriteKey("EXPERIENCE", PlayerStats.Experience, saveID);
        Debug.Log("Save player Equiped Items");
        foreach (GameItems.EquipReference slot in Enum.GetValues(typeof(GameItems.EquipReference)))
        {
            // TryGetValue leaves itemId at 0 when the slot is empty, so an empty slot is saved as
            // 0.
            int itemId = 0;

            EquipSystem.Instance.equipedItems.TryGetValue(slot, out itemId);
            WriteKey(slot.ToString(), itemId, saveID);
        }
        Debug.Log("Save player position");
        // Twelve float values are batched into one file write. Only the X and Y angles are kept.
        var playerState = new Dictionary<string, float>
        {
                {   "PosX",           PlayerStats.instance.transform.position.x },
                {   "PosY",           PlayerStats.instance.transform.position.y },
                {   "PosZ",           PlayerStats.instance.transform.position.z },
                {   "AngX",           PlayerStats.instance.transform.eulerAngles.x},
                {   "AngY",           PlayerStats.instance.transform.eulerAngles.y  },
                {   "Health",         PlayerStats.instance.Health.CurrentValue  },
                {   "Eat",            PlayerStats.instance.Eat.CurrentValue     },
                {   "Warm",           PlayerStats.instance.Warm.CurrentValue    },
                {   "Water",          PlayerStats.instance.Water.CurrentValue   },
                {   "SpawnPosX",      PlayerStats.instance.spawnPlace.x},
                {   "SpawnPosY",      PlayerStats.instance.spawnPlace.y},
                {   "SpawnPosZ",      PlayerStats.instance.spawnPlace.z},
        };
        // With a Dictionary<string, float> argument, overload resolution picks the non-generic
        // float overload over WriteKey<T>.
        WriteKey(playerState, saveID);
    }

    public void LoadAll()
    {
        Debug.Log("LoadAll");

        // Every read below uses GlobalSaveId. A missing key logs a warning and yields default(T):
        // false, 0, or null for strings.
        MySingleton.isCreative = GetKey<bool>("isCreative", GlobalSaveId);
        Debug.Log(GlobalSaveId + " IsCreative After Load " + MySingleton.isCreative);
        string[] equipedSlotNames = Enum.GetNames(typeof(GameItems.EquipReference));
        foreach (var equipSlotName in equipedSlotNames)
        {
            // Slots are read in enum order. A missing or empty slot passes 0 to EquipItemFromSave.
            EquipSystem.Instance.EquipItemFromSave(GetKey<int>(equipSlotName, GlobalSaveId));
        }



        PlayerStats.Experience = GetKey<int>("EXPERIENCE", GlobalSaveId);
        // Stats were stored as floats and are truncated here. A saved health of 57.8 loads as 57.
        PlayerStats.instance.Health.CurrentValue = (int)GetKey<float>("Health", GlobalSaveId);
        PlayerStats.instance.Eat.CurrentValue    = (int)GetKey<float>("Eat", GlobalSaveId);
        PlayerStats.instance.Warm.CurrentValue   = (int)GetKey<float>("Warm", GlobalSaveId);
        PlayerStats.instance.LoadWaterValue((int)GetKey<float>("Water", GlobalSaveId));
        // DAY_TIME was stored as a string, and Convert.ChangeType parses it back to float. A slot
        // without the key leaves the sun's time as it is instead of setting it to 0.
        if (HasKey("DAY_TIME", GlobalSaveId))
        {
            SunController.Instance.SetDayTime(GetKey<float>("DAY_TIME", GlobalSaveId));
        }
        PlayerStats.instance.transform.position = new Vector3(GetKey<float>("PosX", GlobalSaveId), GetKey<float>("PosY", GlobalSaveId), GetKey<float>("PosZ", GlobalSaveId));
        PlayerStats.instance.transform.eulerAngles = new Vector3(GetKey<float>("AngX", GlobalSaveId), GetKey<float>("AngY", GlobalSaveId), 1);
        var spawnSpot = new Vector3(GetKey<float>("SpawnPosX", GlobalSaveId), GetKey<float>("SpawnPosY", GlobalSaveId), GetKey<float>("SpawnPosZ", GlobalSaveId));
        // Missing spawn keys also read as zero. A zero vector therefore keeps the current
        // spawnPlace and logs an error.
        if (spawnSpot != Vector3.zero)
            PlayerStats.instance.spawnPlace = spawnSpot;
        else
            Debug.LogError("Spawn Spot Lost");
        // Health of 0 covers a missing Health key and any saved value below 1 (0.6 truncates to
        // 0). Both reset the player's position and stats to defaults.
        if (PlayerStats.instance.Health.CurrentValue == 0)
        {
            PlayerStats.instance.SetDefaultPosition();
            PlayerStats.instance.SetDefaultStats();
        }

        // World objects are rebuilt after the player state. onLoad is raised only once everything
        // is restored.
        LoadLocation();

        if (onLoad != null)
            onLoad();

    }

    /*Сохранить игру*/
    public void SaveAll(int saveID)
    {
        GoogleAnalyticsService.SendEvent("System", "SaveGame" + saveID, "Player", 1);

        Debug.Log("Save Started");
        // The order is location, player keys, inventory database, event database, then the onSave
        // and onSaveID callbacks.
        SaveLocation(saveID);
        Debug.Log("SaveLocation");
        SavePlayerPosition(saveID);
        Debug.Log("SavePlayerPosition");
        // This step also changes GlobalSaveId to saveID, so saving to another slot makes that slot
        // the one later loads read from.
        bSaveDataBase(saveID);
        Debug.Log("bSaveDataBase");
        GameEvents.EventManager.Instance.SaveDB();
        Debug.Log("SaveDB");
        if (onSave != null) onSave();
        Debug.Log("onSave");
        if (onSaveID != null) onSaveID(saveID);
        Debug.Log("Save Finished");
        
        Core.UI.TipsController.Instance.SetTip(Localization.GetValueWithinCategory("Game.","Game Saved"),TipType.Toast);
    }

    public void bSaveDataBase(int newSaveID)
    {
         Debug.LogWarning("bSaveDataBase");
        // The database is written, closed and disposed before its file is copied below.
        InventoryDB.inventoryDB.WriteAll();
            Debug.LogWarning("WriteAll");
        InventoryDB.inventoryDB.Close();
            Debug.LogWarning("Close");
        InventoryDB.DisposeInventoryDb();
            Debug.LogWarning("DisposeInventoryDb");
        // Slot files share one base path with the slot number appended, plus BACKUP_POSTFIX for
        // their backups.
        var oldPath = DataService.SetDataBasePath("ForestSurvivior_Inventory") + GlobalSaveId;
        var newPath = DataService.SetDataBasePath("ForestSurvivior_Inventory") + newSaveID;
        Debug.Log(oldPath); Debug.Log(newPath);
            Debug.Log("newPath");
        // Example with GlobalSaveId 0, saving to slot 2. Inventory0 is copied over Inventory2,
        // Inventory0_Backup is copied over Inventory0, Inventory2 is copied to Inventory2_Backup,
        // and GlobalSaveId becomes 2. Slot 0 returns to its last saved state. Saving to the same
        // slot only refreshes its backup.
        if (newSaveID != GlobalSaveId)
        {
            if (System.IO.File.Exists(oldPath))
            {
                // File.Copy without overwrite throws when the target exists, so the target is
                // deleted first.
                if(System.IO.File.Exists(newPath))System.IO.File.Delete(newPath);
                System.IO.File.Copy(oldPath, newPath);
            }
            if(System.IO.File.Exists(oldPath + BACKUP_POSTFIX))
            {
                if (System.IO.File.Exists(oldPath)) System.IO.File.Delete(oldPath);
                System.IO.File.Copy(oldPath + BACKUP_POSTFIX, oldPath);
            }
        }

        if (System.IO.File.Exists(newPath))
        {
            if(System.IO.File.Exists(newPath + BACKUP_POSTFIX)) System.IO.File.Delete(newPath + BACKUP_POSTFIX);
            System.IO.File.Copy(newPath, newPath + BACKUP_POSTFIX);
        }

        GlobalSaveId = newSaveID;
        Debug.Log("Copy");
    }




    /*Сохранить ключи*/
    public static void WriteKey<T>(Dictionary<string, T> dictionary, int saveID)
    {
        // A missing file, or content that is not a Hashtable, starts an empty table.
        // Remove-then-Add replaces the given keys and leaves all other keys in the file untouched.
        Hashtable table = BinSaveToFile.Load(loadPath + keysFileName + saveID) as Hashtable ?? new Hashtable();
        foreach (KeyValuePair<string, T> item in dictionary)
        {
            if (table.ContainsKey(item.Key)) table.Remove(item.Key);
            table.Add(item.Key, item.Value);
        }

        BinSaveToFile.Save(table, loadPath + keysFileName + saveID);
    }

    /*Сохранить ключи*/
    public static void WriteKey(Dictionary<string, float> allKeysToWrite, int saveID)
    {
        // Same merge as the generic overload, for float values.
        Hashtable table = BinSaveToFile.Load(loadPath + keysFileName + saveID.ToString()) as Hashtable ?? new Hashtable();
        foreach (KeyValuePair<string, float> item in allKeysToWrite)
        {
            if (table.ContainsKey(item.Key)) table.Remove(item.Key);
            table.Add(item.Key, item.Value);
        }
        BinSaveToFile.Save(table, loadPath + keysFileName + saveID.ToString());
    }

    /*Сохранить ключ*/
    public void WriteKey<T>(string key, T value, int saveID)
    {
        // Loads and rewrites the whole keys file for one key, so it costs a full file read and
        // write per call.
        Hashtable table = BinSaveToFile.Load(loadPath + keysFileName + saveID) as Hashtable ?? new Hashtable();
        if (table.ContainsKey(key)) table.Remove(key);
        table.Add(key, value);
        BinSaveToFile.Save(table, loadPath + keysFileName + saveID.ToString());
    }

    /*Взять ключ*/
    public static T GetKey<T>(string key, int saveID) where T : IComparable, IConvertible
    {
        // Returns the first entry whose key matches, converted with Convert.ChangeType. A stored
        // value that cannot be converted to T throws instead of falling back to the default.
        Hashtable table = BinSaveToFile.Load(loadPath + keysFileName + saveID.ToString()) as Hashtable;
        if (table != null)
            foreach (DictionaryEntry pair in table)
            {
                // Every writer here stores string keys, so this cast holds for files written by
                // this class.
                if ((string)pair.Key == key)
                {
                    Debug.Log(key);
                    return (T)Convert.ChangeType(pair.Value, typeof(T));
                }
            }

        Debug.LogWarning("[SaveController: Key Not Found] Key: " + key);
        return default(T);
    }

    /*Проверить наличие ключа*/
    public bool HasKey(string key, int saveID)
    {
        Hashtable table = BinSaveToFile.Load(loadPath + keysFileName + saveID) as Hashtable;
        // A missing or unreadable file counts as the key being absent.
        return table != null && table.ContainsKey(key);
    }

    public void DeleteAllKeys(int saveID)
    {
        // Only the keys file is deleted; the location and inventory files of the slot stay.
        BinSaveToFile.DeleteFile(loadPath + keysFileName + saveID);
    }



    /*Сохранить всную локацию*/
    public void SaveLocation(int saveID)
    {
        Hashtable objectsTable = new Hashtable();
        foreach (GameObject obj in objects)
        {
            // Null entries and inactive objects are left out of the save.
            if (obj != null && obj.activeSelf)
            {
                DB_Core item = obj.GetComponent<DB_Core>();
                // Hashtable.Add throws on a repeated key, so a second object with the same name is
                // renamed by appending its instance ID. The scene object itself keeps that new
                // name.
                if (objectsTable.ContainsKey(obj.name)) obj.name = obj.name + obj.GetInstanceID();
                EnvironmentObject envObj = obj.GetComponent<EnvironmentObject>();
                RangedFloatValue healthTmp = null;
                if (envObj)
                    healthTmp = envObj.Health;
                DB_Chest chest = obj.GetComponent<DB_Chest>();
                // Extra info is the health serialized as JSON for objects with an
                // EnvironmentObject. Otherwise it is the chest ID for chests, and empty for
                // everything else.
                var json = healthTmp == null ? (chest ? chest.chestId.ToString() : string.Empty) : JsonUtility.ToJson(healthTmp);
                // The item ID of the first entry in items becomes the saved name, which
                // LoadLocation later uses as a Resources path under Items/.
                objectsTable.Add(obj.name, new SerialObject(obj, DB_Core.IdToName(item.items[0].id), json));
            }
        }
        if (isDestroyOnSave)
        {
            // Despawning happens only after the table is built, so every recorded transform comes
            // from a live object.
            foreach (GameObject obj in objects)
            {
                SmartPool.Instance.Despawn(obj);
            }
            objects.Clear();
        }
        Debug.Log("isDestroyOnSave");
        BinSaveToFile.Save(objectsTable, loadPath + locationFileName + saveID.ToString());
    }

    /*Загрузить локацию*/
    public void LoadLocation()
    {
        // Clearing only drops the references; objects already in the scene are not removed here.
        objects.Clear();
        Hashtable objectsTable = BinSaveToFile.Load(loadPath + locationFileName + GlobalSaveId) as Hashtable;
        // Hashtable enumeration order is not the save order, so objects are recreated in no fixed
        // order.
        foreach (SerialObject serialIO in objectsTable.Values)
        {
            objPath = serialIO.GetObjectPath();

            tempGO = Instantiate(Resources.Load(resoursesPath + objPath)) as GameObject;
            tempGO.transform.position = serialIO.GetPosition();
            tempGO.transform.rotation = serialIO.GetRotation();
            // The name is reset to the resource path, dropping any instance-ID suffix added while
            // saving.
            tempGO.name = objPath;
            EnvironmentObject envObj  = tempGO.GetComponent<EnvironmentObject>();
            RangedFloatValue  healthTmp = null;
            if (envObj)
                healthTmp = envObj.Health;
            // The saved JSON is written onto the fresh object's health instance, replacing its
            // prefab values.
            if (healthTmp != null && !string.IsNullOrEmpty(serialIO.getExtendedInfo()))
                JsonUtility.FromJsonOverwrite(serialIO.getExtendedInfo(), healthTmp);
            var placeComp = tempGO.GetComponent<PlaceItem>();
            DB_Chest chestComp = tempGO.GetComponent<DB_Chest>();
            if (chestComp) chestComp.PlaceChest(serialIO.getExtendedInfo());   // the chest keeps its id, and so its contents
            // Every loaded prefab is expected to carry PlaceItem. isFromSave marks this placement
            // as a restore.
            placeComp.Place(isFromSave:true);
            objects.Add(tempGO);

        }
    }

    /*Существует ли сохранение*/
    public static bool IsSaveExist()
    {
        var result = false;
        // Checks slots 0 to 3 and returns true if any slot has a keys file.
        for (int i = 0; i < 4; i++)
            result = result || IsSaveExist(i);
        return result;
    }
    public static bool IsSaveExist(int slotID)
    {
        // Only the keys file decides whether a slot counts as saved.
        return System.IO.File.Exists(GetPath() + keysFileName + slotID.ToString());
    }

    /*Удалить сохранение*/
    public static void DeleteSave()
    {
        for (int i = 0; i < 4; i++)
            DeleteSave(i);
    }
    public static void DeleteSave(int slotID)
    {
        if (IsSaveExist(slotID))
            System.IO.File.Delete(GetPath() + keysFileName + slotID.ToString());
    }
}
