/*
 * Shows one crafting result for three seconds: the count, the sprite, and the item's localized
 * name, or an upper-cased Russian or English word for fail when the count is zero or less.
 */
using GameItems;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class LoggingSlot : BaseSlot
{
    public static BaseSlot lastCraft;
    
    public Text itemName;

    public override void InitializeSlot(int id, int count)
    {
        base.InitializeSlot(id, count);
        countText.text = count.ToString();
        itemName.text = count <= 0 ? 
                        (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "ru" ?
                         "провал".ToUpper() : "fail".ToUpper()) : Localization.GetItemName(((AllItems)id).ToString());

        image.sprite = DB_Core.GetItemSprite(id);
        // Invoke finds Despawn by name, so the method must keep exactly that name.
        Invoke("Despawn", 3);
    }

    public override void SetActive()
    {
    }
}
