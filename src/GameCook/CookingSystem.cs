/*
 * Connects the cooking UI to pots and the crafting manager. While enabled, it listens for a player
 * reaching a pot, so it can show that pot's temperature. It also listens for the cook-button
 * event. CookButton raises that event with the first item id of the selected slot. Cook then takes
 * the nearest pot, builds craft slots from that pot's workbench, selects the item and starts
 * crafting. SetInfo selects a slot and shows its name, sprite and craft time.
 */
using System.Linq;
using GALMEZA.Patterns;
using GameItems;
using UnityEngine;
using UnityEngine.UI;

namespace GameCook {
    [ExecuteInEditMode]
    public class CookingSystem : MonoBehaviour {

        //singleton
        public static CookingSystem instance;

        [SerializeField]
        Text firetext;

        [SerializeField]
        Text itemName;
        [SerializeField]
        Image itemImage;

        [SerializeField]
        InventoryDB DB;

        public GameItems.DB_Core activeCookingSlot;

        [SerializeField]
        Text temperatureText;
        [SerializeField]
        Image temperatureFill;
        [SerializeField]
        Transform craftRoot;

        public GameObject prefab;

        /// <summary>Temperature the pot must reach to cook.</summary>
        public float cookTemperature = 100f;


        void Awake() {
            // Because of ExecuteInEditMode this also runs in the editor. The most recent Awake
            // sets the shared instance.
            instance = this;
        }

     
        void OnEnable() {
                // Each subscription is removed in OnDisable, so a disabled system neither updates
                // pot info nor reacts to the cook button.
                CookingPot.onCookingTriggerEnter += SetCookingPotInfo;
                GameEvents.EventManager.Instance.onCookButton += Cook;
        }

        void OnDisable() {
            CookingPot.onCookingTriggerEnter -= SetCookingPotInfo;
            GameEvents.EventManager.Instance.onCookButton -= Cook;
        }

        /// <summary>
        /// Cook button: at the pot the player stands at, crafts the item on the pot's workbench (its
        /// recipe's ingredients, its craft time; CraftManager cooks only once the pot is warm enough).
        /// </summary>
        void Cook(int id)
        {
            CookingPot pot = CraftManager.nearestPot;
            // With no pot nearby, a tip is shown and CraftManager is not touched.
            if (pot == null)
            {
                TipsController.instance.LocalizeAndSet("Come to the cooking pot.");
                return;
            }
            SetCookingPotInfo(pot);
            CraftManager.instance.CreatSlots(0, pot.GetComponent<GameWorkbench>().WbStates.ToList(), true);
            CraftManager.instance.SetInfo(id);
            CraftManager.instance.Craft();
        }

        void SetCookingPotInfo(CookingPot e) {
            // The same Percents value drives both the bar fill and the label.
            temperatureFill.fillAmount = e.Warm.Percents;
            temperatureText.text = e.Warm.Percents.ToString();
        }

        public void CookButton()
        {
            // Only the slot's first item id is sent as the recipe. With no selected slot, an
            // empty-recipe error is shown instead.
            if (activeCookingSlot != null) { 
                Debug.LogError(activeCookingSlot.items[0].id);
                GameEvents.EventManager.Instance.OnCookButton(activeCookingSlot.items[0].id);
          }
            else
            {
                ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.EmptyCraftRecepie, null, null);
            }
        }
        
        public void SetInfo(GameItems.DB_Core item)
        {
            activeCookingSlot = item;
            // The craft root is passed to RemovingSlots before the new item's details are written.
            Singleton<InventoryDB>.Instance.RemovingSlots(craftRoot, true);
            itemName.text = Localization.GetItemName(GameItems.DB_Core.IdToName( item.items[0].id));
            itemImage.sprite = GameItems.DB_Core.GetItemSprite(item.items[0].id);
            itemImage.color = Color.white;
            // This label shows the item's craft time from balance data, not a temperature.
            firetext.text = BalanceManager.GetItemData(item.items[0].id).craftTime.ToString();
        }

    }
}
