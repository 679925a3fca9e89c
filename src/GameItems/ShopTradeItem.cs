using System;

namespace GameItems
{
    /// <summary>
    /// One trade of a trader's grade: an item for gold, with a daily limit and a markup that grows as it is bought.
    /// </summary>
    [Serializable]
    public class ShopTradeItem
    {
        public int itemId;
        public int count = 1;
        public int price;
        public int limit;
        public int bought;
        public int markup;

        /// <summary>
        /// Lifts the limit again (every night).
        /// </summary>
        public void Reset()
        {
            bought = 0;
        }

        public void ResetMarkup()
        {
            markup = 0;
        }
    }
}
