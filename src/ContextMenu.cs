/*
 * Opens the item menu at an inventory slot, shows only the buttons the item's types allow and
 * remembers the item id. The chosen action is sent for that id to GameEvents.EventManager, then
 * the panel closes.
 */
using System;
using System.Linq;
using GALMEZA.Patterns;
using UnityEngine;

namespace GameItems
{
    /// <summary>
    /// The menu of an inventory item: opens beside its slot with the actions its types allow.
    /// </summary>
    public class ContextMenu : Singleton<ContextMenu>
    {
        /// <summary>
        /// Raised with the item id when the player chooses an item.
        /// </summary>
        public static event Action<int> onChooseItem;

        [SerializeField]
        private GameObject panel;
        [SerializeField]
        private GameObject equipButton;
        [SerializeField]
        private GameObject eatButton;
        [SerializeField]
        private GameObject fastSlotButton;

        /// <summary>
        /// Id from the latest SetActive call, and Equip, Eat and AddFastSlot all act on it.
        /// </summary>
        private int _itemId;

        public void SetActive(Transform slot, ItemTypes[] types, int id)
        {
            _itemId = id;
            panel.transform.position = slot.position;
            // A null types array hides both buttons, and weapons and armour share the equip
            // button.
            equipButton.SetActive(types != null && (types.Contains(ItemTypes.Weapon) || types.Contains(ItemTypes.Armour)));
            eatButton.SetActive(types != null && types.Contains(ItemTypes.Consumable));
            // This reads the activeSelf state set just above, so it must stay after those two
            // lines.
            fastSlotButton.SetActive(equipButton.activeSelf || eatButton.activeSelf);
            panel.SetActive(true);

            // onChooseItem fires when the menu opens, before the player picks any action.
            if (onChooseItem != null)
                onChooseItem(id);
        }

        public void Equip()
        {
            GameEvents.EventManager.Instance.OnEquip(_itemId);
            Close();
        }

        public void Eat()
        {
            GameEvents.EventManager.Instance.OnEat(_itemId);
            Close();
        }

        public void AddFastSlot()
        {
            // The fast slot receives the item's current count from InventoryDB.
            GameEvents.EventManager.Instance.AddFastSlot(_itemId, InventoryDB.inventoryDB.GetRecord(_itemId).count);
            Close();
        }

        public void Close()
        {
            panel.SetActive(false);
        }
    }
}
