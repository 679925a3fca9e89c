/*
 * Keeps the fast-usage slot panel in step with the inventory and the save system. AllFastSlots and
 * fastUsageSlots are parallel lists in which the same index means the same slot, so the two must
 * have matching order and length. Items arrive through the addFastSlot event or from a load. Each
 * inventory change re-reads counts and greys out slots with nothing left. Saving records the first
 * item id of each fastUsageSlots entry as XML under one key.
 */
using System.Collections.Generic;
using GameItems;
using System.Linq;
using System.Xml.Serialization;
using GameEvents;
using UnityEngine;
using UnityEngine.UI;

public class FSManager : MonoBehaviour
{
    [SerializeField] private List<BaseSlot> AllFastSlots;
    [SerializeField] private BaseSlot[] fastUsageSlots;


    #region Save

    private SavedData _savedData;

    private string _xmlTxt;
    private const string SAVE_DATA_KEY = "fastSlots";


    #endregion



    private void OnEnable()
	{
		// Handlers are attached on enable and detached in OnDisable, so events are handled only
		// while this component is active.
		EventManager.Instance.addFastSlot += AddSlotToPanel;
		DataService.OnAddItems += RefreshFastSlots;

		SaveController.onLoad += OnLoadHandler;
		SaveController.onSaveID += OnSaveHandler;
	}

	private void OnDisable()
	{
		EventManager.Instance.addFastSlot -= AddSlotToPanel;
		DataService.OnAddItems -= RefreshFastSlots;

		SaveController.onLoad -= OnLoadHandler;
		SaveController.onSaveID -= OnSaveHandler;
	}

	  
	/// <summary>
	/// Only turns interaction off for slots with a count below 1. RefreshFastSlots turns it back
	/// on.
	/// </summary>
	void UpdateFastUsageInventory()
	{
		foreach (var item in AllFastSlots)
		{
			if(item.isEmpty)
				continue;
			if(InventoryDB.inventoryDB.GetRecord(item.items[0].id).count < 1)
				item.SetInteractive(false);
		}

	}

	public void RefreshFastSlots()
	{
		UpdateFastUsageInventory();

		for (int i = 0; i < fastUsageSlots.Length; i++)
		{
			if (fastUsageSlots[i].items == null)
				continue;
			if (fastUsageSlots[i].items.Length < 1)
				continue;
			// Ids of 0 or below mark slots with no real item, so they are not looked up in the
			// inventory.
			if (fastUsageSlots[i].items[0].id <= 0)
				continue;
		
			var record = InventoryDB.inventoryDB.GetRecord(fastUsageSlots[i].items[0].id);
			fastUsageSlots[i].InitializeSlot(fastUsageSlots[i].items[0].id, record.count);
			fastUsageSlots[i].SetInteractive(record.count > 0);
		}
	}

    public void AddSlotToPanel(ItemData item)
    {
	    Debug.Log("[AddSlotToPanel] ");
	    // An id already shown in any slot is ignored, so each item appears at most once on the
	    // panel.
	    if (IsContains(item.id))
		    return;
		GoogleAnalyticsService.SendEvent("Interface", "FastUsagePanel AddSlot " + GameItems.DB_Core.IdToName(item.id), "FSP", 1);

        // The item goes into the first empty slot, and the fastUsageSlots entry at the same index
        // is filled too. When every slot is taken, the item is dropped.
        for (int i = 0; i < AllFastSlots.Count; i++)
        {
            if (AllFastSlots[i].isEmpty == false)
                continue;
            
			fastUsageSlots[AllFastSlots.IndexOf(AllFastSlots[i])].SetEmpty(false);
            fastUsageSlots[AllFastSlots.IndexOf(AllFastSlots[i])].InitializeSlot(item.id, item.count);
			fastUsageSlots[AllFastSlots.IndexOf(AllFastSlots[i])].SetInteractive(item.count > 0);
			AllFastSlots[i].InitializeSlot(item.id, item.count);
			  break;
			
        }
    }


	  bool IsContains(int id)
	{
		return AllFastSlots.Any(obj => obj.items != null && obj.items.Length > 0 && obj.items[0].id == id);
	}


    #region Save


    private void OnSaveHandler(int id)
    {
	    if (_savedData == null)
		    _savedData = new SavedData();
	    _savedData.SetData(fastUsageSlots);
	    var xmlTxt = GALMEZA.Patterns.Base.XmlSerial.GetXML(_savedData); 
	    SaveController.instance.WriteKey(SAVE_DATA_KEY, xmlTxt, id);
	    Debug.Log("saved");
    }
    
    private void OnLoadHandler()
    {
	    // Reads from the global save id, not from an id passed in as in OnSaveHandler.
	    var xml = SaveController.GetKey<string>(SAVE_DATA_KEY, SaveController.GlobalSaveId);
	    if (string.IsNullOrEmpty(xml))
	    {
		    Debug.Log("empty str");
		    return;
	    }
	    var loadedData = GALMEZA.Patterns.Base.XmlSerial.GetObjectFromXML<SavedData>(xml);
	    if (loadedData == null) 
	    {
		    Debug.LogError("loadedData == null");
		    return;
	    }

	    foreach (var saveData in loadedData.slotData)
	    {
		    if(saveData.item_id == SavedData.EMPTY_ID)
			    continue;
		    if(saveData.item_id < 0)
			    continue;
		    // Loaded ids go back through AddSlotToPanel with the current inventory count, so they
		    // fill the first empty slots in saved order. A save of [0, 5, 7] places 5 in the first
		    // free slot, not the second.
		    AddSlotToPanel(new ItemData
		    {
			    id = saveData.item_id,
			    count = InventoryDB.inventoryDB.GetRecord(saveData.item_id).count
		    });
	    }
	    
	    RefreshFastSlots();

    }


    [System.Serializable]
    public sealed class SavedData
    {
	    public const int EMPTY_ID = 0;

	    public  struct SlotSaveData
	    {
		    public int item_id;
	    }
	    public SlotSaveData[] slotData;

	    public SavedData SetData(BaseSlot[] fastUsageSlots)
	    {
		    slotData = new SlotSaveData[fastUsageSlots.Length];
		    for (int i = 0; i < slotData.Length; i++)
		    {
			    slotData[i] = new SlotSaveData();
			    // A slot with no items is stored as EMPTY_ID (0), which the load handler skips.
			    if (fastUsageSlots[i].items != null && fastUsageSlots[i].items.Length > 0)
			    {
				    slotData[i].item_id = fastUsageSlots[i].items[0].id;
			    }
			    else
			    {
				    slotData[i].item_id = EMPTY_ID;
			    }
		    }
		    return this;
	    }
    }
    #endregion
}

public class FastUsageSlot : BaseSlot
{
    public override void InitializeSlot(int id, int count)
	{
		base.InitializeSlot(id, count);
		// Resets the tint to white and marks the slot as filled before showing the count and the
		// item's sprite.
		image.color = UnityEngine.Color.white;
		isEmpty = false;
		if (countText != null)
		{
			countText.text =count.ToString(); 
		}
		image.sprite = DB_Core.GetItemSprite(id);
	}

    public override void SetActive()
    {
		// Opens the context menu at this slot for its first item, passing that item's type from
		// BalanceManager.
		GameItems.ContextMenu.Instance.SetActive(transform, BalanceManager.GetItemData(items[0].id).itemType, items[0].id);
    }
}
