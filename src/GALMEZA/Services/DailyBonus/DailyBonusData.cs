/*
 * Stores the daily-bonus day counter and a show flag in PlayerPrefs, and maps a day number to a
 * gold reward from a fixed table.
 */
namespace GALMEZA.Services.DailyBonus
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public static class DailyBonusData
    {
        private const string CURRENT_DAY_PREFS_NAME = "drawer_yliad";
        private const string NEED_TO_SHOW = "wodniw_yliad";
        /// <summary>
        /// Gold reward for each day index, starting at day 0.
        /// </summary>
        private static List<int> _goldBalance = new List<int>
        {
            2, 3, 5, 10, 15, 25, 35
        };


        public static event Action OnShowStateChanged;

        public static int CurrentDay
        {
            // Defaults to 0 when nothing has been saved.
            get { return PlayerPrefs.GetInt(CURRENT_DAY_PREFS_NAME, 0); }
            private set { PlayerPrefs.SetInt(CURRENT_DAY_PREFS_NAME, value); }
        }

        public static bool IsNeedToShow
        {
            get { return (PlayerPrefs.GetInt(NEED_TO_SHOW, 0) == 1); }
            // Saves the flag and raises OnShowStateChanged on every assignment, even when the
            // value has not changed.
            private set
            {
                PlayerPrefs.SetInt(NEED_TO_SHOW, value ? 1 : 0);
                if (OnShowStateChanged != null)
                {
                    OnShowStateChanged();
                }
            }
        }


        public static void AddDay()
        {
            CurrentDay++;
        }

        public static void ClearDay()
        {
            CurrentDay = 0;
        }

        public static void SetNeedToShowState(bool isNeed)
        {
            IsNeedToShow = isNeed;
        }

        /// <summary>
        /// Out-of-range days clamp to the ends of the table: day 9 gives 35, day -1 gives 2, and
        /// day 3 gives 10.
        /// </summary>
        public static int GetBalance(int day)
        {
            if (day >= _goldBalance.Count)
            {
                return _goldBalance[_goldBalance.Count - 1];
            }

            if (day < 0)
            {
                return _goldBalance[0];
            }

            return _goldBalance[day];
        }
    }
}
