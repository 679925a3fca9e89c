/*
 * Reacts to a push payload by optionally resetting the daily-bonus day and, when a gold key is
 * present, paying out the current day's daily-bonus balance. HandleNotification runs the clear
 * step before the gold step, and each step looks its key up in the message's received data. A
 * payout also advances the day, marks the bonus for display and reports the coins to analytics.
 */
using GALMEZA.Services.DailyBonus;
using GALMEZA.Services.Push.Data;
using UnityEngine;
using DevToDev;

namespace GALMEZA.Services.Push.Additional.NotificationHandlers
{
    public class GoldHandler : INotificationHandler
    {
        private const string GOLD_DATA_KEY = "gold";

        private const string CLEAR_DATA_KEY = "clr";

        private const string PUSH_GOLD_PREFS = "gldfpsh";

        /// <summary>
        /// The non-short-circuit |= runs both steps even when the first succeeds; the result is
        /// true if either key was found.
        /// </summary>
        public bool HandleNotification(RemoteData data)
        {
            bool handled = false;
            handled |= HandleClear(data);
            handled |= HandleGold(data);

            return handled;
        }

        private bool HandleGold(RemoteData data)
        {
            string goldStr = GetValueFromData(data, GOLD_DATA_KEY);

            // Only the key's presence matters; the value in the payload is never used as the
            // amount.
            if (!string.IsNullOrEmpty(goldStr))
            {
                // Read after HandleClear, so a message with both keys pays the balance for
                // whatever day ClearDay leaves current.
                int gold = DailyBonusData.GetBalance(DailyBonusData.CurrentDay);
                Wallet.Instance.AddGold(gold);
                Debug.LogFormat("GOLD_HANDLER::Gold cnt:{0} added via notification", gold);

                DailyBonusData.AddDay();
                DailyBonusData.SetNeedToShowState(true);

                // Dev to dev accrual
                DevToDev.Analytics.CurrencyAccrual(gold, "coins", AccrualType.Earned);

                return true;
            }
            Debug.Log("GOLD_HANDLER::Not found gold key in notification");
            return false;

        }

        private bool HandleClear(RemoteData data)
        {
            string clr = GetValueFromData(data, CLEAR_DATA_KEY);

            if (!string.IsNullOrEmpty(clr))
            {
                DailyBonusData.ClearDay();
                Debug.Log("GOLD_HANDLER::Gold clear via notification");
                return true;
            }

            Debug.Log("GOLD_HANDLER::Not found clear key in notification");
            return false;
        }

        private string GetValueFromData(RemoteData data, string key)
        {
            string value = string.Empty;
            // TryGetValue sets value to null when the key is missing, so callers treat null and
            // empty alike.
            data.recievedData.TryGetValue(key, out value);

            return value;
        }
    }
}
