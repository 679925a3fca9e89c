/*
 * Extends the basic message by moving the highlight background and gesture onto an inventory slot
 * whose first item is equippable, about 0.1 real seconds after the message is shown.
 */
namespace HelperSystem.Actions {

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using GameUI.Helper;
	using HelperSystem.Utils;
	using UnityEngine;

	public class ActionPlayerHasItemToEquip : ActionBasic {

		private InventorySlot _inventorySlot;
		private List<int> _itemsToEquipIDCache = new List<int>();

		public ActionPlayerHasItemToEquip(Action<HelperMessageType> callback, HelperMessageType messageType) : base(callback, messageType) {
		}

		public override void Execute() {
			base.Execute();
			HelperController.Instance.StartCoroutine(this.SetupCoroutine());
		}

		private IEnumerator SetupCoroutine() {
			// This is a real-time wait, so it still elapses when Time.timeScale is zero.
			yield return new WaitForSecondsRealtime(0.1f);
			this.SetupHighlight();
		}

		private void SetupHighlight() {
			var uiController = HelperController.Instance.UIController;
			HelperUtils.GetCanEquipItemsID(this._itemsToEquipIDCache);
			var slots = GameObject.FindObjectsOfType<InventorySlot>();
			for(int i = 0; i < slots.Length; i++) {
				// Without a slot at y of at least 100, the last matching slot is kept; the first
				// match at y 100 or higher ends the search.
				if(slots[i].items != null && slots[i].items[0] != null && this._itemsToEquipIDCache.Contains(slots[i].items[0].id)) {
					_inventorySlot = slots[i];
					if(_inventorySlot.transform.position.y >= 100f) {
						break;
					}
				}
			}
			if(_inventorySlot == null) return;

			uiController.HighlightBG.position = _inventorySlot.transform.position;
			uiController.GestureRoot.position = _inventorySlot.transform.position;
		}
	}
}
