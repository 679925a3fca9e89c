/*
 * Tracks the player's survival stats and experience. Update calls PlayerUpdate every frame; once
 * Start enables ticking, it runs one tick per second that lowers food and water, shifts warmth,
 * deals damage for each empty stat, and refreshes the bars. Experience is static and shared; its
 * setter recomputes the level and raises level-up events. OnEnable and OnDisable attach and detach
 * the handlers for eating, swimming, fishing, crafting, drops, placement and destruction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEvents;
using GALMEZA.Patterns;
using GALMEZA.Reusable;
using SmartLocalization;
using static GALMEZA.Utils;
using GALMEZA.Interfaces.Survival;
using GALMEZA.CrossPromo;
using GameItems;
using System;


public class PlayerStats : EnvironmentObject, IWarm, IWater, IEat
{
	#region Static
	public static float maxStamina = 300f;
	[SerializeField]
	RangedFloatValue _warm = new RangedFloatValue(0, 1200, 600);
	public RangedFloatValue Warm
	{
		get { return _warm; }
		set { _warm = value; }
	}
	[SerializeField]
	RangedFloatValue _water = new RangedFloatValue(0, 4000, 2000);
	public RangedFloatValue Water
	{
		get { return _water; }
		set { _water = value; }
	}
	[SerializeField]
	RangedFloatValue _eat = new RangedFloatValue(0, 1500, 800);
	public RangedFloatValue Eat
	{
		get { return _eat; }
		set { _eat = value; }
	}

	IEnumerator _damageIndicator;

	public static PlayerStats instance;
	public float stamina_Level = 150;
	public Vector3 spawnPlace;

	public bool IsInside;
	public bool IsStatsTick;

	public override bool IsHitable
	{
		// The player can be hit only while alive and while IsInside is set.
		get { return Health.CurrentValue > 0 && IsInside; }
	}

	public void SetDefaultStats()
	{
		Health = new RangedFloatValue(0, 600, 400);
		Warm = new RangedFloatValue(0, 1200, 600);
		Water = new RangedFloatValue(0, 4000, 2000);
		Eat = new RangedFloatValue(0, 1500, 800);
		UpdateBars();
	}

	public void SetMaxStats()
	{
		Health.SetCurrentToMax();
		Warm.SetCurrentToMax();
		Water.SetCurrentToMax();
		Eat.SetCurrentToMax();
		UpdateBars();
	}


	void Awake()
	{
		// Only the first PlayerStats becomes instance; any later one keeps the existing instance
		// but still resets its own stats.
		if (!instance)
		{
			instance = this;
		}

		SetDefaultStats();
	}



	public void IndicateDamage(float damage)
	{
		// Zero or negative amounts show no flash.
		if (damage <= 0) {
			return;
		}

		// Stopping the running fade first makes each hit restart from full red, so two fades never
		// drive the same image at once.
		if (_damageIndicator != null) {
			StopCoroutine (_damageIndicator);
		}

		_damageIndicator = IndicateDamage ();
		StartCoroutine (_damageIndicator);

		GameEvents.EventManager.Instance.UpdateInterfaceHealth(Health.Percents);
	}


	public IEnumerator IndicateDamage()
	{
		InterfaceController.Instance.damageIndicator.enabled = true;
		for(float t = 0; t < 1; t += Time.deltaTime)
		{
			yield return null;
			// Color.red minus Color.black is red with alpha 0, so the overlay fades from opaque
			// red to transparent over about one second of frame time.
			InterfaceController.Instance.damageIndicator.color = Color.Lerp (Color.red, Color.red - Color.black, t);
		}
		InterfaceController.Instance.damageIndicator.enabled = false;
	}
	#endregion

	#region Experience

	public static System.Action onPlayerLevelUp = delegate { };

	static int _experience;
	public const string experienceKey = "EXPERIENCE";

	/// <summary>
	/// Gets or sets the experience.
	/// </summary>
	/// <value>The experience.</value>
	public static int Experience
	{
		get { return _experience; }
		set
		{
			// The level is read before and after the assignment. A jump of several levels fires
			// the events once, for the final level only. A drop in level, such as the reset in
			// OnDestroy, fires them too.
			int lastLvl = CurrentLevel;
			Debug.Log("Adding exp " + (value - _experience));

			_experience = value;

			int currentLvl = CurrentLevel;
			if (currentLvl != lastLvl)
			{
				GoogleAnalyticsService.SendEvent("System", "levelUp" + currentLvl, "Player",1);
				onPlayerLevelUp();
				Dictionary <string, int> levelUpParams = new  Dictionary <string, int>();
				levelUpParams.Add("coins", Wallet.Instance.Gold);
				DevToDev.Analytics.LevelUp(currentLvl, levelUpParams);
			}
			
			if (InterfaceController.Instance)
			{
				InterfaceController.Instance.SetExperience(CurrentLevel.ToString(), GetExpToNextLevel(_experience));
			}
		}
	}

	/// <summary>
	/// Return required experience to level
	/// </summary> 
	public static float ExpToLevel(int level)
	{
		// Levels 0 and 1 need no experience. The requirement doubles about every 4.83 levels (1 /
		// 0.2070683). For example, level 2 needs about 7.7 and level 6 about 52.5.
		return level > 1 ? 50f * Mathf.Pow(2, 0.2070683f * (level - 1)) - 50f : 0;
	}

	/// <summary>
	/// Calculated current Level
	/// </summary>
	public static int CurrentLevel
	{
		get
		{
			int i = 0;
			// Counts the level thresholds that the experience reaches. Because ExpToLevel(1) is 0,
			// any non-negative experience gives at least level 1, and 10 experience gives level 2
			// (the level 3 threshold is about 16.6).
			for (; _experience >= ExpToLevel(i + 1);) i++;
			return i;
		}
	}

	public static float GetExpToNextLevel(int experience)
	{
		// Progress through the current level, 0 at its threshold and nearing 1 at the next; with 4
		// experience at level 1 it is 4 / 7.7, about 0.52.
		return (experience - ExpToLevel(CurrentLevel)) / (ExpToLevel(CurrentLevel + 1) - ExpToLevel(CurrentLevel));
	}
	#endregion


	public static event System.Action playerStart;
	public static void PlayerStart()
	{
		if (playerStart == null)
		{
			Debug.LogError("playerStart == null");
			return;
		}

		instance.spawnPlace = instance.transform.position;

		playerStart();
	}

	public static event System.Action playerUpdate;
	public static void PlayerUpdate()
	{
		if (playerUpdate == null)
		{
			Debug.LogError("playerUpdate == null");
			return;
		}

		playerUpdate();
	}


	public override bool Destroy()
	{
		if (Health.CurrentValue <= 0)
		{
			SaveController.instance.GameOver(true);
		}
		return true;
	}


	private float time;
	private float tickRate = 1;
	private readonly string[] _coldMsgs = { "I feel so cold!" };
	private readonly string[] _hotMsgs = { "It's so hot!" };
	private readonly string[] _eatMsgs = { "Im so hungry" };
	private readonly string[] _waterMsgs = { "I need some water" };
	private bool _isSwiming;

	[SerializeField]
	private bool _clearGold;
	void Update()
	{
		// While this inspector flag is set, every frame spends the whole gold balance.
		if (_clearGold)
		{
			Wallet.Instance.Buy(Wallet.Instance.Gold);
		}

		PlayerUpdate();

		if (!IsStatsTick)
		{
			return;
		}

		// Limits the stat tick to once per tickRate seconds; with tickRate 1, a tick at 10.0 s
		// blocks further ticks until Time.time reaches 11.0.
		if (time + tickRate > Time.time)
		{
			return;
		}

		time = Time.time;

		Eat.CurrentValue -= 1;
		Water.CurrentValue -= 1;

		if (_isSwiming)
		{
			// Net warmth change per tick: swimming at night -3, swimming by day -1, dry at night
			// -1, dry by day +1.
			Warm.CurrentValue -= 2;
		}
	
		Warm.CurrentValue += SunController.IsNight ? -1 : 1;

		// Each empty stat shows a tip and deals 1 damage, so all three empty cost 3 health per
		// tick. Calling base skips this class's override and its death analytics.
		if (IsCriticalFood())
		{
			EventManager.Instance.SetTip(GetLocalized(_eatMsgs[0]));
			base.GetDamage(1, DamageType.Null);
		}

		if (IsCriticalWater())
		{
			EventManager.Instance.SetTip(GetLocalized(_waterMsgs[0]));
			base.GetDamage(1, DamageType.Null);
		}

		if (IsCriticalWarm())
		{
			EventManager.Instance.SetTip(GetLocalized(_coldMsgs[0]));
			base.GetDamage(1, DamageType.Null);
		}

		UpdateBars();
		if (InterfaceController.Instance) {
			InterfaceController.Instance.SetActiveHealButton (IsCriticalHealth ());
		}		
	}

	private string GetLocalized(string msg)
	{
		return Localization.GetTip(msg);
	}

	/// <summary>
	/// The lambdas are stored so that OnDisable removes the same delegate instances that OnEnable
	/// added; a newly written lambda would not match, and the handler would stay subscribed.
	/// </summary>
	private Dictionary<string, System.Action> expireanceList = new Dictionary<string, System.Action>
	{
		{"destroy", () => {Experience += 2;}},
		{"gotDrop", () => {Experience++;}},
		{"itemPlaced", () => {Experience += 5;}},
		{"craftItem", () => {Experience += 3;}},
		{"fishingSucseed", () => {Experience += 5;}},
		{"GetExpForCraft", () => {Experience += 5;}}
	};
	IEnumerator Start()
	{
		// Waiting one frame lets other components subscribe to playerStart before PlayerStart
		// raises it.
		yield return null;

		if (instance == this)
		{
			PlayerStart();
		}

		// Set deafult stats
		if (MySingleton.isNewGame)
		{
			PlayerStats.instance.SetDefaultStats();
		}

		IsStatsTick = true;

		if (InterfaceController.Instance)
		{
			InterfaceController.Instance.SetExperience(CurrentLevel.ToString(), GetExpToNextLevel(_experience));
		}
	}

	void OnDestroy()
	{
		Experience = 0;
	}

	public void LoadWaterValue(int waterLevel)
	{
		Water.CurrentValue = waterLevel;
	}

	void fishingSucseed(bool state)
	{
		if (!state) 
		{
			return;
		}

		Experience += 5;
	}
	void GetExpForCraft(int deep)
	{
		// The reward grows fivefold per depth: depth 1 gives 1, 2 gives 5, 3 gives 25. Depth 0
		// gives 0.2, which the cast truncates to 0.
		Experience += (int)Mathf.Pow (5, deep - 1);
        UnityEngine.Debug.Log(deep);
    }


	public override void OnEnable()
	{
		EventManager.Instance.onEat += Eating;
		UserControl.onSetSwim += SetSwim;

		EventManager.Instance.onFinishFishing += fishingSucseed;

		destroy += expireanceList["destroy"];
    	GameItems.CraftManager.itemCrafted += GetExpForCraft;
    	DB_Core.gotDrop += expireanceList["gotDrop"];
    	PlaceItem.itemPlaced += expireanceList["itemPlaced"];

		onGetDamage += IndicateDamage;
	}
	void OnDisable()
	{
		onGetDamage -= IndicateDamage;
		EventManager.Instance.onFinishFishing -= fishingSucseed;

        destroy -= expireanceList["destroy"];
    	DB_Core.gotDrop -= expireanceList["gotDrop"];
    	PlaceItem.itemPlaced -= expireanceList["itemPlaced"];
    	GameItems.CraftManager.itemCrafted -= GetExpForCraft;
        UserControl.onSetSwim -= SetSwim;
		EventManager.Instance.onEat -= Eating;
	}

    void SetSwim(bool state)
    {
		_isSwiming = state;
    }

	void Eating(int id)
	{
        Debug.LogWarning("Eating " + id);

        // Applies the item's food, health and water scores, then removes one of that item from the
        // inventory.
        ItemData data = BalanceManager.GetItemData(id);

		Eat.CurrentValue += data.eatScores;
		Health.CurrentValue += data.healthScores;
		Water.CurrentValue += data.waterScores;

		InventoryDB.inventoryDB.RemoveItem(id, 1);
	}

	private bool _IsDeathEventSended = false;
	public override void GetDamage(float damage, DamageType damageType = DamageType.Null, Transform sender = null, Vector3 hitPoint = default(Vector3), Collider hitCollider = null)
	{
		base.GetDamage(damage, damageType, sender, hitPoint, hitCollider);
		// The flag limits the death analytics and banner to the first time this object's health
		// reaches zero.
		if (Health.CurrentValue <= 0 && !_IsDeathEventSended) 
		{
			_IsDeathEventSended = true;
			DevToDev.CustomEventParams deathParams = new DevToDev.CustomEventParams ();
			string deathReason = "unknown";
			if (sender != null) {
				deathReason = sender.name.RemoveBracketsInText ();
			}
			deathParams.AddParam ("reason", deathReason);
			deathParams.AddParam ("level", PlayerStats.CurrentLevel);
			DevToDev.Analytics.CustomEvent ("Death", deathParams);
            if (BannerControllerRuntime.Instance != null)
            {
                BannerControllerRuntime.Instance.Show();
            }
		}
	}

	public void SetDefaultPosition()
	{
		transform.position = spawnPlace;
	}

	public void HealUp()
	{
		Debug.Log("Player Heal Up");
		// Negative damage through the normal damage path heals by half of max health, for example
		// 300 of a 600 maximum.
		GetDamage(-Health.MaxValue / 2, DamageType.Null, transform.parent);
	}

	void UpdateBars()
	{
		EventManager.Instance.UpdateInterfaceEat(Eat.Percents);
		EventManager.Instance.UpdateInterfaceHealth(Health.Percents);
		EventManager.Instance.UpdateInterfaceTemperature(Warm.Percents);
		EventManager.Instance.UpdateInterfaceWater(Water.Percents);
	}

	private bool _lastCriticalHealth;
	public bool IsCriticalHealth()
	{
		// Analytics fire only when the critical state flips, while the return value is computed
		// fresh on every call. Health counts as critical at 20%, which is 120 of 600.
		if(_lastCriticalHealth != Health.Percents <= 0.2f)
		{
			_lastCriticalHealth = Health.Percents <= 0.2f;
			GoogleAnalyticsService.SendEvent("System", "IsCriticalHealth"+_lastCriticalHealth, "Player",1);
		}
		return Health.CurrentValue <= Health.MaxValue * 0.2f;
	}
	private bool _lastCriticalFood;
	public bool IsCriticalFood()
	{
		// Uses the same flip-only analytics as health, but food counts as critical only at zero or
		// below.
		if(_lastCriticalFood != Eat.CurrentValue <= 0f)
		{
			_lastCriticalFood = Eat.CurrentValue <= 0f;
			GoogleAnalyticsService.SendEvent("System", "IsCriticalFood"+_lastCriticalFood, "Player",1);
		}
		return Eat.CurrentValue <= 0f;
	}

	private bool _lastCriticalWarm;
	public bool IsCriticalWarm()
	{
		if(_lastCriticalWarm != Warm.CurrentValue <= 0f)
		{
			_lastCriticalWarm = Warm.CurrentValue <= 0f;
			GoogleAnalyticsService.SendEvent("System", "IsCriticalWarm"+_lastCriticalWarm, "Player",1);
		}
		return Warm.CurrentValue <= 0f;
	}

	private bool _lastCriticalWater;
	public bool IsCriticalWater()
	{
		if(_lastCriticalWater != Water.CurrentValue <= 0f)
		{
			_lastCriticalWater = Water.CurrentValue <= 0f;
			GoogleAnalyticsService.SendEvent("System", "IsCriticalWater"+_lastCriticalWater, "Player",1);
		}
		return Water.CurrentValue <= 0f;
	}
}
