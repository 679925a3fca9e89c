using System;
using System.Collections.Generic;
using System.Linq;

using Shop;
using UnityEngine;
using UnityEngine.UI;
using Core;

/// <summary>
/// Shop manager, contains both UI for inner shop and in app shop.
/// Inner shop resources/items are created from BalanceManager.ShopBalance.
/// </summary>
public class ShopManager : MonoBehaviour {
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

	private readonly List<string> _categories = new List<string>
	{
		"Resource",
		string.Empty,
		"Armor",
		"Weapon",
		string.Empty,
		"Construction"
	};

	private CurrencyType _inAppCurrencyType = CurrencyType.Real;
	private List<IProductModel> _inAppModels = new List<IProductModel>();
	private List<ShopItem> _products = new List<ShopItem>();

	private ShopController _shopController;
	private IShopStrategy _inAppShop;

	private void Start ()
	{
		CreateResourcesSlots ();
		_inAppModels.Clear();
		if (InAppController.Instance.IsInitialized)
		{
			InitInApps();
		}
		else
		{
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

		if (_inAppModels.Count == 0)
		{
			return;
		}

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
		if (!resourcesPrefab){
			return;
		}
		if (!resContainer){
			return;
		}

		GameObject go;

		foreach (BalanceManager.Resource rs in BalanceManager.ShopBalance.Where(x=>x.Type=="Shop")){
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
			var go = Instantiate(_productPrefab, container.position, Quaternion.identity);
			var t = go.transform;
			t.SetParent(container);
			t.localScale = Vector3.one;
			t.rotation = Quaternion.identity;
			t.GetComponent<ShopItem>().Init(model);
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
