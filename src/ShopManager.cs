/*
 * Drives the shop UI in two parts. The first part collects child Shop components a second after
 * Start and orders them by Level. It places each shop on a configured RectTransform or a shared
 * popup transform, and on a level-up hides the shop of the previous grade and shows the next. The
 * second part spawns inner-shop slots from BalanceManager.ShopBalance. Once InAppController and
 * its shop strategy are initialized, it creates one ShopItem per available real-money product and
 * shows a discount offer view separately.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameItems;
using System.Linq;

using Shop;
using UnityEngine.UI;
using Core;

/// <summary>
/// Component for handling shops
/// </summary>
public partial class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Monobehaviour singleton
    /// </summary>
    static public ShopManager Instance;

    /// <summary>
    /// Reset limits (every night)
    /// </summary>
    public void Reset()
    {
        // Needs _shops, which InitShopsList fills about one second after Start.
        foreach (var shop in _shops)
        {
            shop.Reset();
        }
    }

    /// <summary>
    /// Reset all markups of shops
    /// </summary>
    public void ResetAllMarkups(){
        foreach (var shop in _shops)
        {
            shop.ResetMarkups();
        }
    }

    /// <summary>
    /// Trades for given grade of shop
    /// </summary>
    /// <param name="grade">shop's grade</param>
    /// <returns>list of trades for given grade (usually these lists are different)</returns>
    public List<ShopTradeItem> FindTradesByGrade(int grade){
        // Returns the shop's own Trades list, or null when no shop has this Level.
        var shop = FindShopByGrade(grade);
        if (shop != null) {
            return shop.Trades;
        }
        return null;
    }

    /// <summary>
    /// Handling for shop increasing it's grade
    /// </summary>
    /// <param name="grade">to</param>
    public void ShopLevelUp(int grade)
    {
        // Example: grade 3 hides the shop with Level 2 and shows the one with Level 3; nothing
        // happens when no shop has Level 2.
        var shopToLvlUp = _shops.Find(delegate (Shop shop) { return shop.Level == grade - 1; });
        var shopToUnlock = _shops.Find(delegate (Shop shop) { return shop.Level == grade; });
        if (shopToLvlUp != null)
        {
            ShopLevelUpAjustingPopup(shopToLvlUp, shopToUnlock);
        }
    }

    private void ShopLevelUpAjustingPopup(Shop shopToLvlUp,Shop shopToUnlock)
    {
        if (shopToLvlUp != null)
        {
            shopToLvlUp.gameObject.SetActive(false);
        }

        if (shopToUnlock != null)
        {
            // The newly shown shop is moved to the shared popup transform.
            shopToUnlock.AdjustTransform(_popupTransform);
            shopToUnlock.gameObject.SetActive(true);
        }
    }


    List<Shop> _shops;

    /// <summary>
    /// Set when InitShopsList finds no configured transforms; OnEnable then runs the popup
    /// adjustment pass over the list once and clears the flag.
    /// </summary>
    bool _isNeedSyncList = false;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The list is built after a one-second delay, while the store part starts at once.
        StartCoroutine(InitShopsList(1f));
        StartStore();
    }
    void OnEnable()
    {
        if (_isNeedSyncList)
        {
            for (int i = 0; i != _shops.Count; i++)
            {
                ShopLevelUpAjustingPopup(_shops[i], (i + 1) < _shops.Count ? _shops[i + 1] : null);
            }
            _isNeedSyncList = false;
        }
    }

    Shop FindShopByGrade(int grade)
    {
        return _shops.Find(delegate (Shop shopFromList) { return shopFromList.Level == grade; });
    }

    IEnumerator InitShopsList(float time)
    {
        yield return new WaitForSeconds(time);
        _shops = new List<Shop>(GetComponentsInChildren<Shop>());
        // Sorting by Level lines list index i up with the i-th configured transform.
        _shops.Sort(delegate (Shop shopOne, Shop shopTwo) { return shopOne.Level.CompareTo(shopTwo.Level); });
        if (!string.IsNullOrEmpty(_levelToLvlUp))
        {
            // A pending level-up stored in the static _levelToLvlUp is applied here; it must hold
            // an integer, since int.Parse throws otherwise.
            ShopLevelUp(int.Parse(_levelToLvlUp));
        }
        if (_transorms != null && _transorms.Count > 0)
        {
            for (int i = 0; i != _shops.Count; i++)
            {
                _shops[i].AdjustTransform(FindTransform(i));
            }
            _isNeedSyncList = false;
        }
        else
        {
            _isNeedSyncList = true;
        }

    }

    RectTransform _popupTransform;

    RectTransform FindTransform(int index)
    {
        // Works on a copy of the configured list. An index past its end, such as index 4 with
        // three transforms, gets the shared popup transform.
        var rTransforms = new List<RectTransform>(_transorms);        
        if (index >= rTransforms.Count)
        {
            if (_popupTransform == null)
            {
                // Created once and reused: a centered, inactive 100 by 100 RectTransform under the
                // first shop's Root, with a RectTransformSaver attached.
                _popupTransform = new GameObject("temp popup transform").AddComponent<RectTransform>();
                _popupTransform.gameObject.AddComponent<RectTransformSaver>();
                _popupTransform.SetParent(_shops[0].Root);
                _popupTransform.gameObject.SetActive(false);
                _popupTransform.anchorMax = new Vector2(0.5f, 0.5f);
                _popupTransform.anchorMin = new Vector2(0.5f, 0.5f);
                _popupTransform.pivot = new Vector2(0.5f, 0.5f);
                _popupTransform.sizeDelta = new Vector2(100f, 100f);
                _popupTransform.position = Vector3.zero;
                _popupTransform.rotation = Quaternion.identity;
            }
            return _popupTransform;
        }
        return rTransforms[index];
    }

    /// <summary>
    /// Static, so a grade set before this manager exists is still read by InitShopsList.
    /// </summary>
    public static string _levelToLvlUp;

    [SerializeField]
    List<RectTransform> _transorms;
}

/// <summary>
/// Shop manager, contains both UI for inner shop and in app shop.
/// Inner shop resources/items are created from BalanceManager.ShopBalance.
/// </summary>
public partial class ShopManager : MonoBehaviour {
	public GameObject resourcesPrefab;
	
	public Transform resContainer;

	public GameObject shopPrefab;

	[SerializeField] private GameObject _productPrefab;

	public GameObject goldContentPrefab;

	public Transform weaponContainer;
	public Transform armorContainer;
	public Transform constructionContainer;

	public GameObject saleProduct;

	[SerializeField] private GameObject _offerView;

	public Transform container;

	public Text errorText;

	/// <summary>
	/// Indexed by Resource.AddType; indices 1 and 4 have no category because CreateResourcesSlots
	/// spawns nothing for those types.
	/// </summary>
	private readonly List<string> _categories = new List<string>
	{
		"Resource",
		string.Empty,
		"Armor",
		"Weapon",
		string.Empty,
		"Construction"
	};

	/// <summary>
	/// Only products of this currency type go into the in-app list.
	/// </summary>
	private CurrencyType _inAppCurrencyType = CurrencyType.Real;
	private List<IProductModel> _inAppModels = new List<IProductModel>();
	private List<ShopItem> _products = new List<ShopItem>();

	private ShopController _shopController;
	private IShopStrategy _inAppShop;

	private void StartStore ()
	{
		CreateResourcesSlots ();
		_inAppModels.Clear();
		if (InAppController.Instance.IsInitialized)
		{
			InitInApps();
		}
		else
		{
			// Deferred until the controller reports initialization; the handler removes itself, so
			// it runs once.
			InAppController.Instance.OnInitialized += OnInAppControllerInitialized;
		}
		
	}

	private void OnInAppControllerInitialized()
	{
		InAppController.Instance.OnInitialized -= OnInAppControllerInitialized;
		InitInApps();
	}

	private void InitInApps()
	{
		_shopController = InAppController.Instance.ShopManager;
		foreach (IProductModel product in _shopController.Products)
		{
			if (ShopController.CompareModelType(product, _inAppCurrencyType))
			{
				_inAppModels.Add(product);
			}
		}

		// With no matching products, no strategy is requested and no ShopItem is created.
		if (_inAppModels.Count == 0)
		{
			return;
		}

		// The strategy comes from the first product only, and its initialization gates all of
		// them.
		_inAppShop = _shopController.GetStrategy(_inAppModels.First());
		if (_inAppShop.IsInitialized)
		{
			InitProducts();
		}
		else
		{
			InAppController.Instance.ShopManager.OnStrategyInitializeComplete += ShopManagerOnStrategyInitializeComplete;
		}
	}

	private void OnDestroy()
	{
		InAppController.Instance.ShopManager.OnStrategyInitializeComplete -= ShopManagerOnStrategyInitializeComplete;
	}

	private void ShopManagerOnStrategyInitializeComplete(IShopStrategy strategy, bool isSuccess)
	{
		InAppController.Instance.ShopManager.OnStrategyInitializeComplete -= ShopManagerOnStrategyInitializeComplete;
		// Products are created only when the completed strategy is the one stored in _inAppShop
		// and it succeeded.
		if (isSuccess && ReferenceEquals(strategy, _inAppShop))
		{
			InitProducts();
		}
	}

	/// <summary>
	/// Create innershop resources/items
	/// </summary>
	/// 
	void CreateResourcesSlots(){
		// Both the prefab and resContainer are required, even for types that spawn into other
		// containers.
		if (!resourcesPrefab){
			return;
		}
		if (!resContainer){
			return;
		}

		GameObject go;

		foreach (BalanceManager.Resource rs in BalanceManager.ShopBalance.Where(x=>x.Type=="Shop")){
			// AddType picks the container: 0 resContainer, 2 armor, 3 weapon, 5 construction; any
			// other value spawns nothing.
			switch(rs.AddType){
			case 0:
				go=SmartPool.Instance.Spawn (resourcesPrefab,resContainer,Vector3.one);
				go.GetComponent<ShopSlot>().Init(rs, _categories[rs.AddType]);
				break;
			case 2: 
				go=SmartPool.Instance.Spawn (resourcesPrefab,armorContainer,Vector3.one);
				go.GetComponent<ShopSlot>().Init(rs, _categories[rs.AddType]);
				break;
			case 3:
				go=SmartPool.Instance.Spawn (resourcesPrefab,weaponContainer,Vector3.one);
				go.GetComponent<ShopSlot>().Init(rs, _categories[rs.AddType]);
				break;
			case 5:
				go=SmartPool.Instance.Spawn (resourcesPrefab,constructionContainer,Vector3.one);
				go.GetComponent<ShopSlot>().Init(rs, _categories[rs.AddType]);
				break;
			}
			

		}
	}

	private void SetupOfferView()
	{
		// saleProduct itself is always hidden, while its parent object is toggled together with
		// _offerView by SetOfferViewActive.
		saleProduct.SetActive(false);
		DiscountData data = _shopController.GetActualDiscount();
		if (data == null)
		{
			SetOfferViewActive(false);
			return;
		}
		
		SetOfferViewActive(true);
		OfferBillingItem view = _offerView.GetComponent<OfferBillingItem>();
		view.Init(data);
	}

	private void SetOfferViewActive(bool isActive)
	{
		var mainObject = saleProduct.transform.parent.gameObject;

		mainObject.SetActive(isActive);
		_offerView.SetActive(isActive);
	}

	private void InitProducts()
	{
		Debug.Log("Initialize in apps");
		if (!_productPrefab)
		{
			return;
		}

		// The offer view is set up before the loop, and the loop skips products that are discount
		// products or have an active discount.
		SetupOfferView();
		foreach (IProductModel model in _inAppModels)
		{
			if (!model.IsAvailable)
			{
				continue;
			}
			if (model.IsDiscountProduct || _shopController.IsDiscountActive(model.ID))
			{
				continue;
			}
			// SetParent keeps the world position from Instantiate; scale and rotation are then
			// reset so the item follows the container.
			var go = Instantiate(_productPrefab, container.position, Quaternion.identity);
			var t = go.transform;
			t.SetParent(container);
			t.localScale = Vector3.one;
			t.rotation = Quaternion.identity;
			t.GetComponent<ShopItem>().Init(model);
			// Kept so UpdateItems can refresh the view of every created item.
			_products.Add(t.GetComponent<ShopItem>());
		}
	}

	public void UpdateItems()
	{
	    foreach (var i in _products)
	    {
		    i.UpdateView();
	    }
	}
}
