using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameItems;

/// <summary>
/// Component for handling shops
/// </summary>
public class ShopManager : MonoBehaviour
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
            shopToUnlock.AdjustTransform(_popupTransform);
            shopToUnlock.gameObject.SetActive(true);
        }
    }


    List<Shop> _shops;

    bool _isNeedSyncList = false;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        StartCoroutine(InitShopsList(1f));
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
        _shops.Sort(delegate (Shop shopOne, Shop shopTwo) { return shopOne.Level.CompareTo(shopTwo.Level); });
        if (!string.IsNullOrEmpty(_levelToLvlUp))
        {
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
        var rTransforms = new List<RectTransform>(_transorms);        
        if (rTransforms.Count != _shops.Count)
        {
            if (_popupTransform == null)
            {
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
            rTransforms.Insert(index, _popupTransform);
        }
        return rTransforms[index];
    }

    public static string _levelToLvlUp;

    [SerializeField]
    List<RectTransform> _transorms;
}
