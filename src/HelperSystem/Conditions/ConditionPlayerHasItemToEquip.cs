/*
 * Makes the has-item-to-equip message available in its scene once the tutorial is done and the
 * message is not yet complete. The inventory tab must be open, and the inventory must hold at
 * least one equippable item with a positive count.
 */
namespace HelperSystem.Conditions {

	using System.Collections.Generic;
	using Core;
	using GameItems;
	using GameUI.Helper;

	public class ConditionPlayerHasItemToEquip : AbstractHelperCondition {

		private string _sceneName;
		private List<int> _itemsToEquipID = new List<int>();

		public ConditionPlayerHasItemToEquip(string sceneName) {
			this._sceneName = sceneName;
			this._messageType = HelperMessageType.HasItemToEquip;
		}

		public override bool IsAvailable() {
			// The cheap checks come before the inventory scan, and && stops at the first false.
			return ScenesHelper.Instance.IsSceneActive(this._sceneName) 
			&& HelperController.Instance.IsTutorialCompleted 
			&& !HelperController.Instance.IsComplete(this.GetHelperMessageID())
			&& this.HasItem()
			&& this.IsInventoryInterface();
		}

		private bool IsInventoryInterface() {
			return InterfaceController.Instance.InventroyTab.activeInHierarchy;
		}

		private bool HasItem() {
			bool result = false;
			// Equippable IDs are fetched only while the cache is empty, so a filled cache is
			// reused on later calls.
			if(this._itemsToEquipID.IsNullOrEmpty()) {
				HelperSystem.Utils.HelperUtils.GetCanEquipItemsID(this._itemsToEquipID);
			}
			var inventory = InventoryDB.inventoryDB.GetTableData();
			if(!inventory.IsNullOrEmpty()) {
				for(int i = 0; i < inventory.Count; i++) {
					result = this.IsToEquip(inventory[i].id) && inventory[i].count > 0;
					if(result) break;
				}
			}
			return result;
		}

		private bool IsToEquip(int itemID) {
			for(int i = 0; i != _itemsToEquipID.Count; i++) {
				if(this._itemsToEquipID[i] == itemID) {
					return true;
				}
			}
			return false;
		}
	}
}
