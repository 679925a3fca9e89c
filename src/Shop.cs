using System.Collections.Generic;
using GameItems;
using UnityEngine;

public partial class ShopManager
{
    /// <summary>
    /// A trader's grade: its level, its trades, and its place in the shop window.
    /// Nested in ShopManager, whose code names it Shop while the namespace Shop holds the in-app store.
    /// </summary>
    public class Shop : MonoBehaviour
    {
        [SerializeField]
        private int _level;

        [SerializeField]
        private List<ShopTradeItem> _trades = new List<ShopTradeItem>();

        public int Level { get { return _level; } }

        public List<ShopTradeItem> Trades { get { return _trades; } }

        /// <summary>
        /// Where the grades of the window sit.
        /// </summary>
        public Transform Root { get { return transform.parent; } }

        /// <summary>
        /// Lifts the limits of all trades.
        /// </summary>
        public void Reset()
        {
            foreach (var trade in _trades)
            {
                trade.Reset();
            }
        }

        public void ResetMarkups()
        {
            foreach (var trade in _trades)
            {
                trade.ResetMarkup();
            }
        }

        /// <summary>
        /// Puts this grade in the place of the given transform.
        /// </summary>
        public void AdjustTransform(RectTransform target)
        {
            var rect = transform as RectTransform;
            if (target == null || rect == null)
            {
                return;
            }

            rect.anchorMin = target.anchorMin;
            rect.anchorMax = target.anchorMax;
            rect.pivot = target.pivot;
            rect.sizeDelta = target.sizeDelta;
            rect.position = target.position;
        }
    }
}
