/*
 * Shows the weapon on the attack button: SetInfo sets its icon and durability, EquipSystem's
 * durability event updates the bar while the button is enabled, and Disable returns to the
 * bare-hand icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// The attack button: the held weapon's icon and durability; the bare-hand icon when no weapon is held.
    /// </summary>
    public class Interface_AttackButton : MonoBehaviour
    {
        public static Interface_AttackButton instance;

        [SerializeField] private Image _icon;
        [SerializeField] private Image _durability;

        private Sprite _handIcon;

        private void Awake()
        {
            instance = this;
            // The sprite set in the scene is kept as the bare-hand icon before SetInfo can replace
            // it.
            _handIcon = _icon.sprite;
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so durability changes made while hidden are not
            // shown.
            EquipSystem.onWeaponDurabilityChanged += SetDurability;
        }

        private void OnDisable()
        {
            EquipSystem.onWeaponDurabilityChanged -= SetDurability;
        }

        public void SetInfo(float durability, Sprite icon)
        {
            _icon.sprite = icon;
            _durability.enabled = true;
            SetDurability(durability);
        }

        public void SetDurability(float durability)
        {
            _durability.fillAmount = durability;
        }

        public void Disable()
        {
            // Hiding the bar leaves its fill as it was, until SetInfo enables it again.
            _icon.sprite = _handIcon;
            _durability.enabled = false;
        }
    }
}
