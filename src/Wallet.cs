using System;
using UnityEngine;

/// <summary>
/// The player's gold. The balance is kept in PlayerPrefs, so it outlives the save slots.
/// </summary>
public class Wallet : IWallet
{
    private const string GOLD_PREFS_KEY = "Gold";

    private static Wallet _instance;

    public static Wallet Instance
    {
        get { return _instance ?? (_instance = new Wallet()); }
    }

    /// <summary>
    /// Raised after every change of the balance.
    /// </summary>
    public event Action OnGoldChanged;

    public int Gold
    {
        get { return PlayerPrefs.GetInt(GOLD_PREFS_KEY, 0); }
    }

    public void AddGold(int count)
    {
        SetGold(Gold + count);
    }

    public bool CanBuy(int cost)
    {
        return cost >= 0 && Gold >= cost;
    }

    /// <summary>
    /// Takes the cost from the balance; a cost the balance does not cover is refused.
    /// </summary>
    public void Buy(int cost)
    {
        if (!CanBuy(cost))
        {
            Debug.Log("Wallet: not enough gold for " + cost + " (balance " + Gold + ")");
            return;
        }

        SetGold(Gold - cost);
    }

    private void SetGold(int value)
    {
        PlayerPrefs.SetInt(GOLD_PREFS_KEY, value);
        PlayerPrefs.Save();

        if (OnGoldChanged != null)
            OnGoldChanged();
    }
}
