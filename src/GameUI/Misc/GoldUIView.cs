/*
 * Shows the wallet's gold amount in a label, refreshing on every OnGoldChanged while enabled and
 * once immediately on enable, so the label is current without waiting for a change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Misc
{
    public class GoldUIView : MonoBehaviour
    {
        [SerializeField]
        private Text _label;

        private void OnEnable()
        {
            Wallet.Instance.OnGoldChanged += OnGoldChangedHandler;
            OnGoldChangedHandler();
        }

        private void OnDisable()
        {
            Wallet.Instance.OnGoldChanged -= OnGoldChangedHandler;
        }

        void OnGoldChangedHandler()
        {
            _label.text = Wallet.Instance.Gold.ToString();
        }
    }
}
