/*
 * One entry in the in-game shop. The public Init builds the display name from localization, falls
 * back to the resource name, and can add " x count". It records the localization key and locale
 * and then fills the text, cost, icon and items. OnEnable builds the name again only if the locale
 * has changed since it was last built. BuyThis checks the wallet and asks for confirmation. When
 * confirmed, it reports the purchase, hands out the items through GetDrop, charges the cost and
 * closes the dialog.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using GameItems;
/// <summary>
/// Shop slot.(innershop)
/// Contain the icon, name of item and cost 
/// </summary>
public class ShopSlot : DB_Core 
{
    private GameObject prefab;

    public Text name;

    public Text costText;

    public Image icon;

    private string _category;
    private string _id;
    private bool _addMultiplierToName;
    private string _localizationKey;

    private int cost;

    private bool _initialized;

    /// <summary>
    /// The locale the name was last built in; UpdateName compares against it to skip unneeded work.
    /// </summary>
    private string _actualLanguage;

	public ShopSlot() : base()
	{
		
	} 

    private void OnEnable()
    {
        // Before Init runs, no key or items are set, so there is nothing to rename.
        if (_initialized)
        {
            UpdateName();
        }
    }

    public void Init(BalanceManager.Resource source, string category)
	{
        // The first item is read for its count, icon and analytics, so the source must yield at
        // least one item or indexing throws.
        Item[] items = BalanceManager.ToItems(source.files);
        string objName = Localization.GetValueWithinCategory(source.LocalizationKey);
        if (string.IsNullOrEmpty(objName))
        {
            objName = source.Name;
        }
        else if (source.AddMultiplierToName)
        {
            // For example, a localized "Arrows" whose first item has a count of 20 becomes "Arrows
            // x 20"; the unlocalized fallback never gets the suffix.
            objName += " x " + items[0].count;

        }
        _addMultiplierToName = source.AddMultiplierToName;
        _localizationKey = source.LocalizationKey;
        _actualLanguage = Localization.CurrentLocale;

        // The resource's HP value is what becomes this slot's price.
        Init(source.Name, objName, category, source.HP, items);

		
	}

    public void UpdateName()
    {
        if (_actualLanguage == Localization.CurrentLocale)
        {
            return;
        }
        _actualLanguage = Localization.CurrentLocale;
        string objName = Localization.GetValueWithinCategory(_localizationKey);
        if (string.IsNullOrEmpty(objName))
        {
            // _id holds source.Name, so the fallback matches the one used in Init.
            objName = _id;
        }
        else if (_addMultiplierToName)
        {
            objName += " x " + items[0].count;
        }
        name.text = objName;
    }

    private void Init(string id, string name, string category,  int cost, Item[] items)
    {
        this.name.text = name;
        costText.text = cost.ToString();
        // Stored in the inherited items member, which UpdateName and BuyThis read later.
        this.items=items;
		
        this.cost = cost;

        this._id = id;
        this._category = category;
        icon.sprite = DB_Core.GetItemSprite(items[0].id);
        _initialized = true;
    }

    public  void BuyThis(){
	
		// When funds are short, only the error is shown and nothing is charged.
		if (!Wallet.Instance.CanBuy(cost)){
			ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.NotEnoughtMoney);
		}
		else{

			// The lambda runs only when the player confirms, so cancelling neither gives items nor
			// charges coins; the items are handed out before the wallet is charged.
			ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.ShopSure, ()=>{
              
				GoogleAnalyticsService.SendEvent("InnerShop", "Buy "+DB_Core.IdToName(items[0].id)+ " "+items[0].count, "label");
                DevToDev.Analytics.InAppPurchase(_id, _category, 1, cost, "coins");
                GetDrop(Vector3.zero);

								
				Wallet.Instance.Buy(cost);
				ErrorDialog.Instance.SetActive(false);
				
				
			}, null);
		}
	}
}
