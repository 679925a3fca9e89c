/*
 * A purchase handler that accepts an item container whose entity ID matches a CurrencyType member
 * name, ignoring case. Handle adds that container's count to the wallet's gold and does nothing
 * for invalid containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Shop.Data;

namespace Shop.Handlers
{
    public class CurrencyHandler : IPurchaseHandler
    {
        /// <summary>
        /// Enum names are read once for each handler instance.
        /// </summary>
        private List<string> _currencies = new List<string>(Enum.GetNames(typeof(CurrencyType)));

        #region IPurchaseHandler implementation

        public void Handle(ItemModel.ItemContainer item)
        {
            if (!IsValid(item))
            {
                return;
            }

            Wallet.Instance.AddGold(item.Count);
        }

        public bool IsValid(ItemModel.ItemContainer item)
        {
            if (item == null)
            {
                return false;
            }

            // The comparison ignores case, so an ID differing from a member name only in letter
            // case still matches.
            var currency = _currencies.SingleOrDefault(v => v.Equals(item.EntityID, StringComparison.OrdinalIgnoreCase));

            return !string.IsNullOrEmpty(currency);
        }

        #endregion

        private CurrencyType GetType(string itemId)
        {
            return GALMEZA.Utils.GetEnum<CurrencyType>(itemId);
        }
    }
}
