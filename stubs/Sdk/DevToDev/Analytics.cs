// Stand-in for the DevToDev analytics SDK: events are logged with Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DevToDev
{
    /// <summary>
    /// Only Earned is defined here, while the DevToDev SDK's AccrualType also has Purchased.
    /// </summary>
    public enum AccrualType { Earned }

    public static class TutorialState
    {
        public const int Start = -1;
        public const int Finish = -2;
    }

    public class CustomEventParams
    {
        readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

        public void AddParam(string key, object value) { items.Add(new KeyValuePair<string, object>(key, value)); }

        public override string ToString() { return "{" + string.Join(", ", items.Select(p => p.Key + "=" + p.Value)) + "}"; }
    }

    public static class Analytics
    {
        static void Log(string what) { Debug.Log("[DevToDev] " + what); }

        public static void CustomEvent(string eventName) { Log("CustomEvent " + eventName); }
        public static void CustomEvent(string eventName, CustomEventParams eventParams) { Log("CustomEvent " + eventName + " " + eventParams); }
        public static void Tutorial(int step) { Log("Tutorial " + step); }
        public static void CurrencyAccrual(int amount, string currencyName, AccrualType accrualType) { Log("CurrencyAccrual " + amount + " " + currencyName + " " + accrualType); }
        public static void LevelUp(int level, Dictionary<string, int> resources)
        {
            Log("LevelUp " + level + " {" + string.Join(", ", resources.Select(p => p.Key + "=" + p.Value)) + "}");
        }
        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            Log("InAppPurchase " + purchaseId + " " + purchaseType + " x" + purchaseAmount + " for " + purchasePrice + " " + purchaseCurrency);
        }
    }
}
