using UnityEngine;

namespace GameUI.Shop
{
    /// <summary>
    /// The coin shop window: one tab shown at a time, and a scroll view whose content moves to a header.
    /// </summary>
    public class GameShopUIController : MonoBehaviour
    {
        public enum ShopTabType
        {
            Coins
        }

        public RectTransform CoinsContentView;

        [Tooltip("Tabs by ShopTabType")]
        [SerializeField] private GameObject[] _tabs = new GameObject[0];
        [SerializeField] private RectTransform _scrollContent;

        public void SetTab(ShopTabType tab)
        {
            for (int i = 0; i < _tabs.Length; i++)
                _tabs[i].SetActive(i == (int)tab);
        }

        /// <summary>
        /// Moves the scrolled content so that the header stands at its top.
        /// </summary>
        public void ScrollToHeader(RectTransform header)
        {
            _scrollContent.anchoredPosition = new Vector2(_scrollContent.anchoredPosition.x, -header.anchoredPosition.y);
        }
    }
}
