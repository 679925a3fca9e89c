/*
 * A pet slot in the pets panel. Init loads the icon and the price from the shop balance, shows the
 * buy panel for pets not owned, and shows an ad marker for free pets. SetActive summons the pet
 * through MinionPlacing and starts a cooldown, shown as a draining radial fill. With
 * sharedCallDown, the cooldown is applied to every flagged sibling slot. The fill and a timestamp
 * are saved on disable, and on enable the time that passed meanwhile is subtracted. Buying goes
 * either through a rewarded video or through the wallet with a confirmation, and both paths
 * register the pet with MinionsManager.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using Advertise;
using GameItems;

namespace Survival.Minions
{
    public class CreepSlot : MonoBehaviour
    {
        /// <summary>
        /// Ad placement used when a free pet is unlocked by a rewarded video.
        /// </summary>
        private const string PLACEMENT_ID_PET_FOX = "petFox";

        [SerializeField]
        private GameObject _adInd;

        [SerializeField]
        private Image icon;
        private GameObject minionPrefab;
        public const string resourcesPath = "Pets";
        private int cost;

        public Image filledPlace;
        public GameObject buyThisPanel;
        public Text costText;
        public string saveKey;
        public float callDownSpeed;
        public bool sharedCallDown;
        private Creeps creep;

        /// <summary>
        /// The running cooldown coroutine. While it is non-null, SetActive refuses to summon.
        /// </summary>
        public IEnumerator reset;

        public void Init(Creeps c, GameObject prefab, bool isActive = true)
        {
            creep = c;
            saveKey = c.ToString();
            minionPrefab = prefab;
            icon.sprite = Resources.Load<Sprite>(string.Format("{0}/{1}", resourcesPath, c));

            var info = BalanceManager.ShopBalance.FirstOrDefault(x => x.Name == c.ToString());

            if (info != null)
            {
                // The price comes from the HP field of the matching shop entry. A missing entry
                // gives cost 0, which makes the pet ad-unlocked.
                cost = info.HP;

                costText.text = info.HP.ToString();
            }
            else
            {
                cost = 0;

                costText.text = "0";
            }

            // The number of seconds a full fill takes to drain, so 300 means five minutes.
            callDownSpeed = 300;

            buyThisPanel.SetActive(!isActive);

            _adInd.SetActive(cost == 0);
        }

        public void SetActive()
        {
            if (reset != null)
            {
                return;
            }
            // The search covers every CreepSlot under the parent, this one included. All of their
            // coroutines are started on this component, so they run on this slot.
            if (sharedCallDown)
            {
                CreepSlot[] slots = transform.parent.GetComponentsInChildren<CreepSlot>();

                foreach (CreepSlot slot in slots)
                {
                    if (slot.sharedCallDown)
                    {
                        slot.filledPlace.fillAmount = 1;

                        slot.reset = slot.Reset();
                        StartCoroutine(slot.reset);
                    }
                }
            }
            else
            {
                filledPlace.fillAmount = 1;

                reset = Reset();
                StartCoroutine(reset);
            }

            GALMEZA.Patterns.Singleton<MinionPlacing>.Instance.TurnOn(minionPrefab);
        }

        public IEnumerator Reset()
        {
            // The wait comes before each subtraction. At 60 frames per second with callDownSpeed
            // 300, each frame removes about 1/18000. Clearing reset at the end allows summoning
            // again.
            while (filledPlace.fillAmount > 0)
            {
                yield return null;
                filledPlace.fillAmount -= Time.deltaTime / callDownSpeed;
            }

            reset = null;
        }

        void OnEnable()
        {
            SingletonMonoBehaviour<AdvertiseService>.Instance.OnRewardRecieved += OnRewardRecieved;

            // The saved fill is restored first and then reduced by the elapsed wall time. For
            // example, 0.5 saved with 90 seconds elapsed gives 0.5 − 90/300 = 0.2.
            filledPlace.fillAmount = SaveController.GetKey<float>(saveKey, SaveController.GlobalSaveId);

            string time = SaveController.GetKey<string>(saveKey + "time", SaveController.GlobalSaveId);

            if (!string.IsNullOrEmpty(time))
            {
                // The timestamp is written with DateTime.Now.ToString and read back with
                // DateTime.Parse, so both use the local time and culture.
                System.TimeSpan span = System.DateTime.Now - System.DateTime.Parse(SaveController.GetKey<string>(saveKey + "time", SaveController.GlobalSaveId));

                float deltaTime = (float)span.TotalSeconds;

                filledPlace.fillAmount -= deltaTime / callDownSpeed;
            }

            // Any earlier coroutine is stopped before a new one starts, so only one drains the
            // fill.
            if (filledPlace.fillAmount > 0)
            {
                if (reset != null)
                {
                    StopCoroutine(reset);
                }

                reset = Reset();
                StartCoroutine(reset);
            }
        }

        void OnDisable()
        {
            SingletonMonoBehaviour<AdvertiseService>.Instance.OnRewardRecieved -= OnRewardRecieved;

            // Without a SaveController, nothing is saved and reset is left as it is.
            if (!SaveController.instance)
            {
                return;
            }

            SaveController.instance.WriteKey(saveKey, filledPlace.fillAmount, SaveController.GlobalSaveId);

            // Paired with the fill so that OnEnable can work out progress made while the slot was
            // disabled.
            SaveController.instance.WriteKey(saveKey + "time", System.DateTime.Now.ToString(), SaveController.GlobalSaveId);

            reset = null;
        }

        public void BuyThis()
        {
            // Free pet case.
            if (cost == 0)
            {
                SingletonMonoBehaviour<AdvertiseService>.Instance.ShowRewardedVideo(RewardType.PET_FOX, PLACEMENT_ID_PET_FOX);
            }
            else
            {
                var wallet = Wallet.Instance;

                Debug.Log(cost + "PlayerStats.instance.goldValue " + wallet.Gold);
                if (wallet.CanBuy(cost))
                {
                    // The money is deducted only inside the callback, that is, after the player
                    // confirms in the dialog.
                    ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.ShopSure, () =>
                    {
                        wallet.Buy(cost);

                        GoogleAnalyticsService.SendEvent("System", "Buy Pet " + minionPrefab.name, "Buy");

                        ErrorDialog.Instance.SetActive(false);

                        GALMEZA.Patterns.Singleton<MinionsManager>.Instance.AddCreep(creep);
                    });
                }
                else
                {
                    ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.NotEnoughtMoney);
                }
            }
        }

        /// <summary>
        /// Every subscribed slot receives each reward. Only PET_FOX rewards count, and only the
        /// FoxCompanion slot acts on them.
        /// </summary>
        private void OnRewardRecieved(RewardType type)
        {
            if (type != RewardType.PET_FOX)
                return;

            switch (creep)
            {
                case Creeps.FoxCompanion:
                    buyThisPanel.SetActive(false);
                    GALMEZA.Patterns.Singleton<MinionsManager>.Instance.AddCreep(creep);
                    break;
            }
        }
    }
}
