/*
 * Shows the sale banner only when the market panel is hidden, fewer than three shows have happened
 * across all instances, and more than three minutes have passed since the last show or since this
 * component was created.
 */
using System;
using GALMEZA.Patterns;
using UnityEngine;

namespace GALMEZA.StoreSale.UI
{
    public class SalePanelShower : MonoBehaviour
    {
        [SerializeField] private GameObject _marketPanel;
        [SerializeField] private Transform _freeCoins;

        private const int MAX_SHOW_COUNT = 3;

        /// <summary>
        /// Static, so every instance shares this count and the cap of three applies globally.
        /// </summary>
        private static int _showCount;
        private DateTime _lastShowDate = DateTime.Now;

        private double _cooldown = 3; //minutes

        public void Check()
        {
            // Invoke finds the method by its name string, so renaming CheckInternal silently stops
            // the check.
            Invoke("CheckInternal", 0.1f);
        }

        private void CheckInternal()
        {
            if (_marketPanel.activeInHierarchy)
                return;

            if (_showCount >= MAX_SHOW_COUNT)
                return;

            if ((DateTime.Now - _lastShowDate).TotalMinutes > _cooldown)
            {
                Singleton<SimpleBanner>.Instance.Show();
                _showCount++;
                _lastShowDate = DateTime.Now;
            }
        }
    }
}
