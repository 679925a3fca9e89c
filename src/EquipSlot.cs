/*
 * An equipment slot that shows its item's icon without a count. Activating a filled slot raises an
 * unequip event for its first item and empties the slot.
 */
using UnityEngine;
using GameItems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EquipSlot : BaseSlot
{
    public EquipReference equip;

    public override void InitializeSlot(int id, int count)
    {
        base.InitializeSlot(id, count);
        SetActiveCountText(false);
        image.color = Color.white;
        image.sprite = DB_Core.GetItemSprite(id);
    }

    public override void SetActive()
    {
        if (isEmpty) return;
        GameEvents.EventManager.Instance.OnUnequip(BalanceManager.GetItemData(items[0].id));
        SetEmpty(true);
    }

}
