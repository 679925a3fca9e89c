using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Advertise;
using GALMEZA.Patterns;
using GameCook;
using GameEvents;
using UnityEngine;
using UnityEngine.UI;

namespace GameItems
{
    /// <summary>
    /// Crafting. Recipes are the CraftRecord rows of the items database; a recipe line that names a
    /// workbench needs one of that type and level among the placed ones (or the one in use).
    /// A cooking recipe (made on the cooking fire) cooks only at the pot the player stands at, once
    /// it is warm enough (CookingSystem.cookTemperature).
    /// One craft runs at a time: it takes the ingredients, waits the item's craftTime, gives the
    /// item and raises itemCrafted with the craft depth. Skipping costs SKIP_PRICE gold (or an ad).
    /// In multiplayer the server takes and gives the items (DoCraft, BreakCraft, FinishCraft and
    /// the replies that NetworkController hands on).
    /// </summary>
    public class CraftManager : Singleton<CraftManager>
    {
        /// <summary>Craft depth of the item made: 1 from raw materials, one more per crafted ingredient level.</summary>
        public static event Action<int> itemCrafted;
        /// <summary>Id of the item whose recipe is shown.</summary>
        public static event Action<int> setInfo;
        /// <summary>The cooking pot the player stands at, or null.</summary>
        public static CookingPot nearestPot;

        private const int SKIP_PRICE = 5;
        private const string ADS_PLACEMENT = "craft";

        [SerializeField]
        private GameObject slotPrefab;
        [SerializeField]
        private Transform slotsRoot;
        [SerializeField]
        private Transform ingredientsRoot;
        [SerializeField]
        private Text itemName;
        [SerializeField]
        private Image itemImage;
        [SerializeField]
        private Text timeText;
        [SerializeField]
        private Image progressFill;

        private readonly List<WorkbenchState> _placedWorkbenches = new List<WorkbenchState>();
        private List<WorkbenchState> _workbenches = new List<WorkbenchState>();
        private bool _atWorkbench;
        private int _chosenId;
        private CraftSaveData _craft;
        private float _craftTotalTime;
        private IEnumerator _crafting;

        static CraftManager()
        {
            CookingPot.onCookingTriggerEnter += pot => nearestPot = pot;
            CookingPot.onCookingTriggerExit += pot =>
            {
                if (nearestPot == pot)
                {
                    nearestPot = null;
                }
            };
        }

        private void OnEnable()
        {
            DataService.OnAddItems += RefreshCounts;
        }

        private void OnDisable()
        {
            DataService.OnAddItems -= RefreshCounts;
        }

        /// <summary>
        /// Keeps the recipe list's counts and the chosen recipe's "have/need" up to date with the inventory.
        /// </summary>
        private void RefreshCounts()
        {
            foreach (BaseSlot slot in slotsRoot.GetComponentsInChildren<BaseSlot>())
            {
                slot.InitializeSlot(slot.items[0].id, Have(slot.items[0].id));
            }
            foreach (BaseSlot slot in ingredientsRoot.GetComponentsInChildren<BaseSlot>())
            {
                slot.countText.text = Have(slot.items[0].id) + "/" + slot.items[0].count;
            }
        }

        private static List<CraftRecord> RecipeOf(int itemId)
        {
            return InventoryDB.itemsDB.GetTable<CraftRecord>().Where(r => r.craftItemId == itemId).ToList();
        }

        private static int Have(int itemId)
        {
            InventoryDB_Record record = InventoryDB.inventoryDB.GetRecord(itemId);
            return record == null ? 0 : record.count;
        }

        private static float CraftTime(int itemId)
        {
            ItemData data = BalanceManager.GetItemData(itemId);
            return data == null ? 0f : data.craftTime;
        }

        private static int Depth(int itemId)
        {
            List<CraftRecord> recipe = RecipeOf(itemId);
            return recipe.Count == 0 ? 0 : 1 + recipe.Max(r => Depth(r.itemId));
        }

        private bool HasWorkbench(CraftRecord line)
        {
            if (line.workbench == (int)Workbench.Null)
            {
                return !_atWorkbench;
            }
            return _workbenches.Any(w => (int)w.Type == line.workbench && w.Level >= line.workbenchLevel);
        }

        /// <summary>
        /// Lists the recipes that the workbenches can make: the given ones (else the placed ones)
        /// and by hand; at a workbench only the recipes made on it. category: ItemTypes filter, 0 for all.
        /// </summary>
        public void CreatSlots(int category, List<WorkbenchState> workbenches = null, bool atWorkbench = false)
        {
            _workbenches = workbenches ?? _placedWorkbenches;
            _atWorkbench = atWorkbench;
            InventoryDB.instance.RemovingSlots(slotsRoot, true);
            IEnumerable<int> ids = InventoryDB.itemsDB.GetTable<CraftRecord>().Select(r => r.craftItemId).Distinct();
            foreach (int id in ids)
            {
                if (!RecipeOf(id).All(HasWorkbench))
                {
                    continue;
                }
                if (category != 0)
                {
                    ItemData data = BalanceManager.GetItemData(id);
                    if (data == null || !data.CompareItemType((ItemTypes)category))
                    {
                        continue;
                    }
                }
                SmartPool.Instance.Spawn(slotPrefab, slotsRoot, Vector3.one).GetComponent<BaseSlot>().InitializeSlot(id, Have(id));
            }
            EventManager.Instance.RaiseOnCraftSlotsCreated(category);
        }

        /// <summary>
        /// Shows the chosen item: name, icon, craft time and its ingredients as "have/need".
        /// </summary>
        public void SetInfo(int itemId)
        {
            _chosenId = itemId;
            itemName.text = Localization.GetItemName(DB_Core.IdToName(itemId));
            itemImage.sprite = DB_Core.GetItemSprite(itemId);
            itemImage.color = Color.white;
            timeText.text = CraftTime(itemId).ToString();
            InventoryDB.instance.RemovingSlots(ingredientsRoot, true);
            foreach (CraftRecord line in RecipeOf(itemId))
            {
                BaseSlot slot = SmartPool.Instance.Spawn(slotPrefab, ingredientsRoot, Vector3.one).GetComponent<BaseSlot>();
                slot.InitializeSlot(line.itemId, line.count);
                slot.countText.text = Have(line.itemId) + "/" + line.count;
            }
            EventManager.Instance.RaiseOnCraftInfoSet(itemId);
            if (setInfo != null)
            {
                setInfo(itemId);
            }
        }

        /// <summary>
        /// Craft button: crafts the chosen item, or offers the missing ingredients for an ad.
        /// </summary>
        public void Craft()
        {
            List<CraftRecord> recipe = RecipeOf(_chosenId);
            if (recipe.Count == 0)
            {
                ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.EmptyCraftRecepie);
                return;
            }
            if (_craft != null)
            {
                TipsController.instance.LocalizeAndSet("Crafting in progress");
                return;
            }
            if (!recipe.All(HasWorkbench))
            {
                TipsController.instance.LocalizeAndSet("Need a workbench");
                return;
            }
            if (recipe.Any(line => line.workbench == (int)Workbench.CookingFire)
                && (nearestPot == null || nearestPot.Warm.CurrentValue < CookingSystem.instance.cookTemperature))
            {
                TipsController.instance.LocalizeAndSet("The pot is not warm enough.");
                return;
            }
            if (recipe.Any(line => Have(line.itemId) < line.count))
            {
                ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.CraftFail, () =>
                {
                    ErrorDialog.Instance.SetActive(false);
                    AdvertiseService.Instance.ShowRewardedVideo(RewardType.ADD_RESOURCES, ADS_PLACEMENT);
                });
                return;
            }
            if (MySingleton.isMultiplayer)
            {
                NetworkController.Instance.PutItemsToServer();   // the server crafts from the inventory it holds
                NetworkController.Instance.DoCraft(_chosenId, 1);
                return;
            }
            foreach (CraftRecord line in recipe)
            {
                InventoryDB.inventoryDB.RemoveItem(line.itemId, line.count);
            }
            StartCraft(_chosenId, 1, CraftTime(_chosenId));
        }

        /// <summary>
        /// Skip button: asks, then pays SKIP_PRICE gold to finish the craft now.
        /// </summary>
        public void SkipForGold()
        {
            if (_craft == null)
            {
                return;
            }
            ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.CraftSkip, () =>
            {
                ErrorDialog.Instance.SetActive(false);
                if (!Wallet.Instance.CanBuy(SKIP_PRICE))
                {
                    ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.NotEnoughtMoney);
                    return;
                }
                Wallet.Instance.Buy(SKIP_PRICE);
                Skip();
            });
        }

        /// <summary>
        /// Finishes the running craft at once (paid with gold or an ad).
        /// </summary>
        public void Skip()
        {
            if (_craft != null)
            {
                _craft.snapshotCraftTime = 0f;
            }
        }

        /// <summary>
        /// Ad reward: adds what the chosen recipe lacks.
        /// </summary>
        public void AddNessesaryItems()
        {
            foreach (CraftRecord line in RecipeOf(_chosenId))
            {
                int missing = line.count - Have(line.itemId);
                if (missing > 0)
                {
                    InventoryDB.inventoryDB.AddItem(line.itemId, missing, true);
                }
            }
            SetInfo(_chosenId);
        }

        /// <summary>
        /// Cancel button: stops the craft and gives the ingredients back.
        /// </summary>
        public void Cancel()
        {
            if (_craft == null)
            {
                return;
            }
            if (MySingleton.isMultiplayer)
            {
                NetworkController.Instance.BreakCraft();
                return;
            }
            foreach (CraftRecord line in RecipeOf(_craft.ID))
            {
                InventoryDB.inventoryDB.AddItem(line.itemId, line.count * _craft.Count, true);
            }
            StopCraft();
        }

        private void StartCraft(int itemId, int count, float time)
        {
            StopCraft();
            _craft = new CraftSaveData { ID = itemId, Count = count, snapshotCraftTime = time };
            _craftTotalTime = time;
            _crafting = Crafting();
            StartCoroutine(_crafting);
        }

        private void StopCraft()
        {
            if (_crafting != null)
            {
                StopCoroutine(_crafting);
                _crafting = null;
            }
            _craft = null;
            ShowProgress(0f);
        }

        private void ShowProgress(float timeLeft)
        {
            if (progressFill != null)
            {
                progressFill.fillAmount = _craft == null || _craftTotalTime <= 0f ? 0f : 1f - timeLeft / _craftTotalTime;
            }
            if (_craft != null)
            {
                timeText.text = ((int)Math.Ceiling(timeLeft)).ToString();
            }
        }

        private IEnumerator Crafting()
        {
            while (_craft.snapshotCraftTime > 0f)
            {
                ShowProgress(_craft.snapshotCraftTime);
                yield return null;
                _craft.snapshotCraftTime -= Time.deltaTime;
            }
            _crafting = null;
            if (MySingleton.isMultiplayer)
            {
                NetworkController.Instance.FinishCraft();
            }
            else
            {
                GiveCraft(_craft.ID, _craft.Count);
            }
        }

        private void GiveCraft(int itemId, int count)
        {
            StopCraft();
            InventoryDB.inventoryDB.AddItem(itemId, count, true);
            ItemsLogManager.instance.AddLog(itemId, count);
            Debug.Log("Crafted " + DB_Core.IdToName(itemId) + " x" + count);
            if (itemCrafted != null)
            {
                itemCrafted(Depth(itemId));
            }
        }

        public void AddWorkBench(WorkbenchState[] states)
        {
            _placedWorkbenches.AddRange(states);
        }

        public void RemoveWorkBench(WorkbenchState[] states)
        {
            foreach (WorkbenchState state in states)
            {
                _placedWorkbenches.Remove(state);
            }
        }

        /// <summary>
        /// Server: the craft starts; changedItems are the inventory rows after it took the
        /// ingredients (already applied when the craft is continued).
        /// </summary>
        public void CraftItemOnServer(int itemId, int multiplier, int craftTime, bool isContinued, List<ItemData> changedItems)
        {
            if (!isContinued)
            {
                foreach (ItemData item in changedItems)
                {
                    InventoryDB.inventoryDB.ChangeItem(item.GetRecord());
                }
            }
            StartCraft(itemId, multiplier, craftTime);
        }

        /// <summary>
        /// Server: the craft was broken off; the items are the ingredients given back.
        /// </summary>
        public void CancelCraft(List<ItemDataInfo> items)
        {
            foreach (ItemDataInfo item in items)
            {
                InventoryDB.inventoryDB.AddItem(item.itemId, item.count, true);
            }
            StopCraft();
        }

        /// <summary>
        /// Server: the craft of that item was skipped; it finishes now.
        /// </summary>
        public void SkipCraft(int itemId)
        {
            if (_craft != null && _craft.ID == itemId)
            {
                Skip();
            }
        }

        /// <summary>
        /// Server: the crafted item.
        /// </summary>
        public void FinishCraftFromServer(ItemDataInfo item)
        {
            GiveCraft(item.itemId, item.count);
        }
    }
}
