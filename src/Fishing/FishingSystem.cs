/*
 * Runs one fishing session as a chain of coroutines: the cork flies until it lands on water, a
 * random wait precedes the bite, then the player taps to hook and swipes to push an indicator past
 * its upper bound before the fish drags it past the lower one. The flags pulled, isDeep, isSkiped
 * and isEdu carry state between these coroutines, the static tap event and the skip event. A
 * non-null startFishing marks a running session, so start events during one are ignored.
 */
namespace Fishing{
	using UnityEngine;
	using System.Collections;
	using GALMEZA.Patterns;
	using System;
	using GameEvents;

	public class FishingSystem : Singleton<FishingSystem>
	{
		#region Vars

		/// <summary>
		/// On a catch, fishMass becomes the number of fish items added, and fishSpeed is how many
		/// indicator units per second the fish pulls toward the losing bound.
		/// </summary>
		[Serializable]
		public struct FishType{
			[Header("Имя рыбы:")]
			public string fishName;
			[Header("Масса рыбы:")]
			public int fishMass;
			[Header("Скорость рыбы:")]
			public float fishSpeed;

			public FishType (string name, int mass, float speed) : this()
			{
				fishName = name;
				fishMass = mass;
				fishSpeed = speed;
			}
		}

		[Header("Skip button:")]
		[SerializeField]
		GameObject skipBtn;
		[Header("Панель для подсекания:")]
		[SerializeField]
		GameObject panelPull;
		[Header("Панель для свайпа и индикации:")]
		[SerializeField]
		GameObject panelSwipe;
		[Header("Обучающая панель для подсекания:")]
		[SerializeField] 
		GameObject panelEduPull;
		[Header("Обучающая панель для свайпа:")]
		[SerializeField] 
		GameObject panelEduSwipe;
		[Header("Обучающие подсказки")]
		[SerializeField]
		static readonly string[] eduStrings = new string[]{"Wait for a bite", "Biting, hooking", "Caught now pull", "fish caught"};

		public static event Action OnTutorialWaitTap;
		public static event Action OnTutorialCompleteTap;
		public static event Action OnTutorialCompleteSwipe;
		[Header("Движущаяся часть индикации:")]
		[SerializeField]
		RectTransform panelIndicator;

		[Header("Вероятность потери крючка:")]
		[SerializeField]
		[Range(0f, 1f)]
		float chanseToLoseHook = 0.3f;
		[Header("Префаб поплавка:")]
		[SerializeField]
		GameObject corkPref;
		[Header("Варианты рыб:")]
		[SerializeField]
		FishType[] fishTypes = new FishType[]{new FishType("Smallest", 1, 4f), new FishType("Small", 2, 7f), 
			new FishType("Middle", 3, 10f), new FishType("Big", 4, 16f), new FishType("Huge", 5, 22f)};
		[Header("Чувствительность свайпа:")]
		[SerializeField]
		float swipeSens = 10f;
		[Header("Сегменты удочки (гнущиеся):")]
		[SerializeField]
		int bendNum = 4;
		[Header("Сила изгиба удочки:")]
		[SerializeField]
		float bendForce = 1f;
		bool isEdu;
		Transform corkTrans; //transform поплавка
		Transform player; //transform игрока
		bool pulled; //Сработало или нет подсекание
		bool isDeep; //изменилась ли координата Y
		LineRenderer trailCork; //Линия лески
		#endregion

		void OnEnable()
		{
			EventManager.Instance.onStartFishing += SetFishing;
			EventManager.Instance.onEquip += SkipFishing;
			FishingTapButton.pull += Pull;
		}

		void OnDisable()
		{
			EventManager.Instance.onStartFishing -= SetFishing;
			EventManager.Instance.onEquip -= SkipFishing;
			FishingTapButton.pull -= Pull;
		}

		public const string FISH_EDU_KEY = "fedu";
		/// <summary>
		/// An absent key reads as 1, so the tutorial stays active until a tutorial catch writes 0.
		/// </summary>
		public float FishEdu{
			get{
				return PlayerPrefs.GetFloat (FISH_EDU_KEY, 1f);
			}
			set{
				PlayerPrefs.SetFloat (FISH_EDU_KEY, value);
			}
		}

		public bool IsFishTutorualActive{
			get{ 
				return FishEdu > 0;
			}
		}

		void SetFishing()
		{ 
			if (startFishing == null) {
				if (IsFishTutorualActive) {
					isEdu = true;
				} else {
					isEdu = false;
				}
				// Needs an object tagged Player; its Animator, rotation, position and child
				// LineRenderer are read later.
				player = GameObject.FindGameObjectWithTag ("Player").transform;
				startFishing = StartFishing ();
				StartCoroutine (startFishing);
			}
		}

		bool isSkiped;

		/// <summary>
		/// Only sets a flag: WaitForFish stops waiting, and CorckOnWater, which reads it only on
		/// entry, ends the session with no catch and no hook-loss roll.
		/// </summary>
		public void SkipFishing(int id = 0){
			GoogleAnalyticsService.SendEvent ("System", "Fishing Skip", "Fishing", 1);
			if (startFishing != null) {
				isSkiped = true;
			} else {
				isSkiped = false;
			}
		}

		IEnumerator startFishing;

		/// <summary>
		/// The skip button appears only once animator layer 1 reaches FishingIdle, and destroying
		/// the cork is what ends Flying; nulling startFishing lets SetFishing start again.
		/// </summary>
		IEnumerator StartFishing() 
		{
			GoogleAnalyticsService.SendEvent ("System", "Fishing Start", "Fishing", 1);
			var param = new DevToDev.CustomEventParams ();
			param.AddParam ("level", PlayerStats.CurrentLevel);
			new DevToDev.DevToDevOneTimeEvent ("fishing_dtd", "First fishing complete", param).Send ();

			DevToDev.Analytics.CustomEvent ("Rod throwing");
			pulled = false;
			isDeep = false;
			isSkiped = false;
			Animator anim = player.GetComponent<Animator> (); // аниматор игрока
			CorkCreating (); //Создаем поплавок
			_flying = Flying ();
			StartCoroutine (_flying);
			while(!anim.GetCurrentAnimatorStateInfo(1).IsName ("FishingIdle"))
			yield return null;
			skipBtn.SetActive (true);
			yield return StartCoroutine(WaitForFish()); // ждем когда рыба клюнет
			skipBtn.SetActive (false);
			if (isEdu) {
				panelEduPull.SetActive (true);
				panelEduSwipe.SetActive (true);
			}
			panelPull.SetActive (true);
			yield return StartCoroutine(CorckOnWater ()); // запускаем обработку кручения
			panelPull.SetActive (false);
			panelSwipe.SetActive (false);
			Destroy (corkTrans.gameObject);
			startFishing = null;
		}

		/// <summary>
		/// Before the tap, the cork bobs while hookTimer counts up; after it, timer moves within
		/// ±15, swipes pushing it one way and the fish pulling it toward -15.
		/// </summary>
		IEnumerator CorckOnWater () 
		{
			if (isSkiped) {
				isSkiped = false;
				StartCoroutine (PlayerAttack.instance.FishingDelay ());
				EventManager.Instance.OnFinishFishing (false);
				yield break;
			}
			float timer = 0; // таймер начала рыбалки
			float hookTimer = 0; // таймер нудиния поплавка
			// The integer overload excludes the maximum, so any index of fishTypes can be picked.
			int rFish = UnityEngine.Random.Range (0, fishTypes.Length); // рандомная рыба которая клюнет
			float counter = 0f; // таймер смены координат Y
			float deltaTime;
			while (!isDeep) { // пока рыба не клюнула
				deltaTime = Time.deltaTime;
				if (pulled) {// требуется начать вращение
					panelSwipe.SetActive (true); // вкл. панели индикации
					panelPull.SetActive (false);
					BendFunc (bendForce * 1.5f + Mathf.Sin(Time.time) * 5f);
					// counter holds the last Time.time before the tap, so drift starts 1.5 s after
					// hooking; a Middle fish (speed 10) with no swiping then takes timer from 0 to
					// -15 in another 1.5 s.
					if(Time.time - counter > 1.5f)
					{
						// A negative axis value raises timer; an axis of -1 held for one second at
						// sensitivity 10 adds 10.
						timer -= CnControls.CnInputManager.GetAxis ("MouseTouchY") * swipeSens * deltaTime; // двигаем индикатор
						timer -= deltaTime * fishTypes [rFish].fishSpeed; // подталкиваем индикатор типом рыбы
					}

					// The tutorial doubles the fish's pull but keeps timer at 5 or above, so the
					// session can only end in a catch.
					if (isEdu) {
						timer -= deltaTime * fishTypes [rFish].fishSpeed; // подталкиваем индикатор типом рыбы
						if (timer < 5) {
							timer = 5;
						}
					}

					if (timer > 15) { //если проскочил верхнюю границу - рыба поймана
						Debug.Log(fishTypes[rFish].fishName);
						isDeep = EndOfFishingGood(fishTypes[rFish].fishMass);
						if (isEdu) {
							panelEduPull.SetActive (false);
							panelEduSwipe.SetActive (false);
							FishEdu = 0;

							if (OnTutorialCompleteSwipe != null) {
								OnTutorialCompleteSwipe ();
							}
						}
					} else if (timer < -15) { //если проскочил нижнюю границу - рыба не поймана
						Debug.Log(fishTypes[rFish].fishName);
						isDeep = EndOfFishingBad();				
					}
					// Maps timer from -15..15 to a vertical scale of 0..1; 0 gives 0.5 and 7.5
					// gives 0.75.
					panelIndicator.localScale = new Vector3 (1, (timer + 15) / 30, 1); //корректирование позиции индикатора
				} else { //если не было подсечки
				
					hookTimer += deltaTime;
					corkTrans.position += Vector3.up * Mathf.Cos (Time.time * 20f) * 1.5f * deltaTime; //колющиеся движения поплавка по воде
					BendFunc (bendForce * 1.2f + Mathf.Sin (Time.time * 5f) * 2.5f); //колющиеся движения удочки

					if (isEdu) {
						// Cancels the increment above, so in the tutorial the bite waits for the
						// tap with no timeout.
						hookTimer -= deltaTime; // подталкиваем таймер подсечки

						if (OnTutorialWaitTap != null) {
							OnTutorialWaitTap ();
						}
					}

					// Outside the tutorial the tap must come within 1 second of the bite.
					if (hookTimer > 1) { //если рыбы не было слишком долго - потеря рыбы
						isDeep = EndOfFishingBad();
					}

					counter = Time.time; // синхронизируем нажатия на свайп и тычки
				}
				yield return null;
			}
		}

		IEnumerator WaitForFish()
		{
			// Integer Range excludes 10, so the bite comes after 3 to 9 seconds unless skipped.
			int timer = UnityEngine.Random.Range (3, 10); // через сколько рыба клюнет(рандом)
			float counter = 0; // таймер рыбалки
			while(counter < timer && !isSkiped)
			{
				counter += Time.deltaTime; // считаем длительность рыбалки
				yield return null;
			}
		}
			
		IEnumerator _flying;

		/// <summary>
		/// Steps the cork 0.75 forward and 0.1 down per frame, raycasting along each step, until it
		/// hits GameWater; it then just keeps the line drawn until the cork is destroyed.
		/// </summary>
		IEnumerator Flying()
		{
			bool flying = true;
			BendFunc (bendForce);
			while (true) {
				if (flying && corkTrans) {
					Vector3 temp = corkTrans.forward * 0.75f + Vector3.down * 0.1f; //движение вдаль
					Vector3 next = corkTrans.position + temp;
					corkTrans.LookAt (next);
					float dis = Vector3.Distance (corkTrans.position, next);
					RaycastHit hit;
					if (Physics.Raycast (corkTrans.position, corkTrans.forward, out hit, dis)) { //подбираем координаты поплавка при попадании на воду
						if (hit.transform.GetComponent<GameWater> ()) {
							// Subtracting (hit.y - 10) puts the cork at height 10 above the hit
							// point, e.g. a hit at y 9.6 ends at y 10.
							corkTrans.position = hit.point - Vector3.up * (hit.point.y - 10); //поправка колебаний воды
							flying = false;
						} else {
							corkTrans.position += temp; //если попали не на воду продолжаем движение
						}
					} else {
						corkTrans.position += temp; //если попали не на воду продолжаем движение
					}
				}
				//рисуем лесу
				if(corkTrans)
				{
					trailCork.SetPosition (1, corkTrans.position);
					trailCork.SetPosition (0, trailCork.transform.position);
				}
				if (!corkTrans) {
					break;//выходим из функции при удалении поплавка
				}
				yield return new WaitForEndOfFrame();
			}
			//после удаления поплавка стираем лесу и возвращаем изгиб удочки к изначальному положению
			trailCork.SetPosition (1, Vector3.zero);
			trailCork.SetPosition (0, Vector3.zero);
			BendFunc (0);
			StopCoroutine (_flying);
		}

		/// <summary>
		/// Each segment gets the same local Z angle, so the bend adds up: with 4 segments and angle
		/// 1.5, the line's parent turns 6 degrees relative to the topmost segment's parent.
		/// </summary>
		void BendFunc (float angle)
		{
			Transform target = trailCork.transform.parent;
			for (int i = 0; i < bendNum; i++) {
				target.localEulerAngles = Vector3.forward * angle;
				target = target.parent;
			}
		}

		void CorkCreating()
		{
			corkTrans = Instantiate (corkPref).transform; // создаем поплавок
			corkTrans.rotation = player.rotation; //ориентация по rotation'у игрока
			trailCork = player.GetComponentInChildren<LineRenderer> (); // ссылка на компонент LineRenderer нужного обьекта
			trailCork.useWorldSpace = true; //обязательно!
			// Starts 5 units above the player and faces the player's way, so Flying casts it
			// forward.
			corkTrans.position = player.position + Vector3.up * 5f; //переносим поплавок над головой игрока
		}

		/// <summary>
		/// Setting pulled switches CorckOnWater to the reeling phase on its next frame.
		/// </summary>
		public void Pull()
		{
			pulled = true;
			DevToDev.Analytics.CustomEvent ("Biting");
			if (OnTutorialCompleteTap != null) {
				OnTutorialCompleteTap ();
			}
		}
		//метод остановки рыбалки с неудачным исходом
		bool EndOfFishingBad()
		{
			GoogleAnalyticsService.SendEvent ("System", "Fishing Fail", "Fishing", 1);
			EventManager.Instance.OnFinishFishing (false);
			if (chanseToLoseHook > UnityEngine.Random.Range (0f, 1f)) {
				InventoryDB.inventoryDB.RemoveItem ((int)GameItems.AllItems.Hook, 1);
				ItemsLogManager.instance.AddLog ((int)GameItems.AllItems.Hook, 0);
			}
			StartCoroutine (PlayerAttack.instance.FishingDelay ());
			return true;
		}
		//метод остановки рыбалки с удачным исходом
		bool EndOfFishingGood(int fishNum)
		{
			GoogleAnalyticsService.SendEvent ("System", "Fishing Complete", "Fishing", 1);
			EventManager.Instance.OnFinishFishing (true);
			// The fish's mass is the amount added and logged.
			InventoryDB.inventoryDB.AddItem((int)GameItems.AllItems.Fish, fishNum, true); // добавляем рыбу
			ItemsLogManager.instance.AddLog ((int)GameItems.AllItems.Fish, fishNum);
			StartCoroutine (PlayerAttack.instance.FishingDelay ());
			DevToDev.Analytics.CustomEvent ("Fish hooking");
			return true;
		}
	}
}
