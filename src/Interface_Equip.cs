/*
 * Refreshes the equipment slots from EquipSystem: each slot whose place has an equipped item shows
 * that item, and any other slot is emptied.
 */
using GameItems;
using UnityEngine;

namespace GameEvents
{
    /// <summary>
    /// The equipment slots of the inventory: each shows the item worn on its place.
    /// </summary>
    public class Interface_Equip : MonoBehaviour
    {
        public static Interface_Equip instance;

        [SerializeField] private EquipSlot[] _slots = new EquipSlot[0];

        private void Awake()
        {
            instance = this;
        }

        public void Refresh()
        {
            foreach (EquipSlot slot in _slots)
            {
                int id;
                // Each slot looks up its own place; an equipped item is always shown with a count
                // of 1.
                if (EquipSystem.Instance.equipedItems.TryGetValue(slot.equip, out id))
                {
                    slot.InitializeSlot(id, 1);
                    slot.isEmpty = false;
                }
                else
                {
                    slot.SetEmpty(true);
                }
            }
        }
    }
}
