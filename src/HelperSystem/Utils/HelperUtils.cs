using System.Collections.Generic;
using GameItems;
using UnityEngine;

namespace HelperSystem.Utils
{
    public static class HelperUtils
    {
        /// <summary>
        /// 1 for a point on the left half of the screen, -1 on the right half: the gesture is mirrored to point inwards.
        /// </summary>
        public static float GetSide(Vector3 position)
        {
            return position.x > Screen.width * 0.5f ? -1f : 1f;
        }

        /// <summary>
        /// Fills the list with the ids of the items that can be equipped (weapons and armour).
        /// </summary>
        public static void GetCanEquipItemsID(List<int> itemsID)
        {
            itemsID.Clear();
            foreach (ItemDataDB record in InventoryDB.itemsDB.GetTable<ItemDataDB>())
            {
                ItemData data = record;
                if (data.CompareItemType(ItemTypes.Weapon) || data.CompareItemType(ItemTypes.Armour))
                {
                    itemsID.Add(data.id);
                }
            }
        }
    }
}
