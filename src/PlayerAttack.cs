/*
 * Turns a tap into the use of whatever tool the player holds. OnClick calls Attack, which starts
 * SetAction, and SetAction picks one coroutine by weaponType (bow, torch, fishing, bucket, build
 * menu or melee) and runs it to its end. Most of these coroutines time their effect from the
 * animator floats "AttackMarker" and "ArrowMarker": they set the "Attack" bool to start the swing
 * and act once a marker passes 0.5. Targets come from GetHitted's sphere cast along the crosshair
 * ray, and most actions take durability through EquipSystem. On every player update, swipe
 * distance is measured to block taps that end a camera drag, and the crosshair is aimed at nearby
 * targets.
 */
using System;
using AI;
using CnControls;
using GALMEZA.Patterns;
using UnityEngine;
using GameItems;
using GameUtils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rating;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using EnumHelper = GameItems.EnumHelper;

/// <summary>
/// Start stores this component as the static instance, and the instance getter falls back to a
/// scene search when it is read before Start.
/// </summary>
[RequireComponent(typeof (AudioSource))]
public class PlayerAttack : MonoBehaviour
{
    /// <summary>
    /// Added to addDamage on every melee and torch hit, so a hit with addDamage 0 deals 1.
    /// </summary>
    public static int baseDamage = 1; // Урон базовый в руке ( не использовать )
    private static PlayerAttack _instance;
    [Header("Attack  Values")]
    public DamageType damageType;         // Урон:   Передается обьекту
    [SerializeField]
    private WeaponType _weaponType;       //  Тип атаки: Передается Аниматору
    /// <summary>
    /// Besides raising hit damage, a value above zero is what turns on hit sounds, particles and
    /// the hunter rating; the bow hands it to ArrowScript.LaunchTo.
    /// </summary>
    public int addDamage;                 // Доп урон ( стрелы )
    [SerializeField]
    private Animator _anim;
    public Transform cameraTransform;
    [SerializeField]
    private Transform arrowBox;
    [Header("Attack Audio Controller")]
    public AudioClip[] HitTree;
    public AudioClip[] HitRock;
    public AudioClip[] BowShoot;
    public AudioSource _audioSource;
    private CharacterController _collider;
    //Arrow settings ! 
    public Transform arrowDot;
    public Vector3 arrowOffSetPos;
    public Vector3 arrowOffSetRot;
    private GameObject newArrow;
    /// <summary>
    /// Set from the moment an arrow is spawned until its release; a BowAttack waits on it before
    /// spawning its own arrow.
    /// </summary>
    private bool isArrow;
    private bool isAttack;
    //Attakc Particle Settings
    public GameObject animalParticle;
    public GameObject treeParticle;
    public GameObject stoneParticle;
    //Fishing Values
    private const string CANT_FISHING_KEY = "You can't go fishing here.";
    /// <summary>
    /// While set, Fishing exits at once; FishingDelay clears it.
    /// </summary>
    private bool isFishing;

    //Torch Settings
    private SimpleGameFire _fire;
    /// <summary>
    /// Holds the running Burning coroutine; null means nothing is draining the torch, so Torch
    /// starts a new one.
    /// </summary>
    private IEnumerator _burn;
    public static event Action meleAttack;

    /// <summary>
    /// The action that SetAction is running; while it is non-null, Attack starts nothing new, and
    /// FinishFishing clears it to free the player.
    /// </summary>
    private IEnumerator attack;

    public static PlayerAttack instance
    {
        get { return _instance ?? (_instance = FindObjectOfType<PlayerAttack>()); }
    }

    public WeaponType weaponType
    {
        set { _weaponType = value; }
        get { return _weaponType; }
    }

    public Animator anim
    {
        // Looks on this object first, then on its children, and caches whichever is found.
        get { return _anim ?? (_anim = GetComponent<Animator>()) ?? (_anim = GetComponentInChildren<Animator>()); }
    }

    private CharacterController _Collider
    {
        get { return _collider ?? (_collider = GetComponentInParent<CharacterController>()); }
        set { _collider = value; }
    }

    /// <summary>
    /// Button whose release resets the swipe total in IsSwipe.
    /// </summary>
    public const string attackButtonName = "Pickup";

    public bool isSwipe;
    private bool blockedSwipe;

    private void Start()
    {
        _instance = this;
    }

    /// <summary>
    /// Mirrored in OnDisable, so a disabled player gets no fishing or update callbacks.
    /// </summary>
    private void OnEnable()
    {
        GameEvents.EventManager.Instance.onFinishFishing += this.FinishFishing;
        PlayerStats.playerUpdate += PlayerUpdate;
    }

    private void OnDisable()
    {
        GameEvents.EventManager.Instance.onFinishFishing -= this.FinishFishing;
        PlayerStats.playerUpdate -= PlayerUpdate;
    }

    /// <summary>
    /// Ends the fishing action: clearing attack lets Attack accept taps again, and Invoke calls the
    /// durability charge by its name string one second later.
    /// </summary>
    private void FinishFishing(bool success)
    {
        attack = null;
        anim.SetBool("Attack", false);
        Invoke("DisdurabilityFishingRod", 1);
    }

    private void DisdurabilityFishingRod()
    {
        EquipSystem.Instance.DisDurability(disDurability);
        // Pushes the new durability percentage to the attack button display.
        Interface_AttackButton.instance.SetDurability(EquipSystem.Instance.Durability.Percents);
    }

    /// <summary>
    /// Shows the arrow stack count, red at zero and green otherwise.
    /// </summary>
    private void RefreshArrows()
    {
        int arrows = InventoryDB.inventoryDB.GetRecord((int)AllItems.MakeshiftWoodenArrows).count;
        InterfaceController.Instance.arrowText.text = arrows.ToString();
        InterfaceController.Instance.arrowText.color = arrows == 0 ? Color.red : Color.green;
    }

    //Атака луком
    private IEnumerator BowAttack()
    {
        //Кол-во стрел в сумке
        if (InventoryDB.inventoryDB.GetRecord((int)AllItems.MakeshiftWoodenArrows).count <= 0)
        {
            ShowTip(Localization.GetValueWithinCategory("Tips.", "Not enough arrows."));
            Debug.Log("Недостаточно стрел");
            yield break;
        }
        //ищем обьект под курсором курсором 
        RaycastHit hit;
        EnvironmentObject hitEO = GetHitted(out hit, 1);

        // A positive AttackMarker means a swing is already playing, so this tap is dropped.
        if (anim.GetFloat("AttackMarker") > 0) yield break;
        //Создаем анимацию
        anim.SetBool("Attack", true);
        // Waits until the animation reaches the draw point (ArrowMarker above 0.5) and any earlier
        // arrow has been released.
        while (anim.GetFloat("ArrowMarker") <= 0.5f || isArrow)
        {
            yield return 0;
        }
        isArrow = true;
        isAttack = false;

        // The prefab is loaded from Resources by the item's enum name and parented to arrowDot, so
        // it follows the hand until release.
        newArrow =
            Instantiate(
                Resources.Load(string.Concat("Items/", GameItems.AllItems.MakeshiftWoodenArrows)) as GameObject,
                arrowDot);
        newArrow.transform.localPosition = arrowOffSetPos;
        newArrow.transform.localEulerAngles = arrowOffSetRot;
        // Layer 12 is set on the arrow and its direct children only, and deeper descendants keep
        // their own layer; layer 0 is restored after launch.
        newArrow.layer = 12;
        for (int i = 0; i < newArrow.transform.childCount; i++)
        {
            newArrow.transform.GetChild(i).gameObject.layer = 12;
        }
        // Release happens once AttackMarker reaches 0.5.
        while (anim.GetFloat("AttackMarker") < 0.5f || isAttack)
        {
            yield return 0;
        }
        isAttack = true;
        isArrow = false;
        newArrow.transform.SetParent(null);
        newArrow.GetComponent<ArrowScript>().enabled = true;
        // The target is sampled again at release with radius 1, so the arrow flies at what the
        // crosshair covers at that moment.
        hitEO = GetHitted(out hit, 1);

        //Отнимаем прочность для лука
        EquipSystem.Instance.DisDurability(disDurability);

        newArrow.GetComponent<ArrowScript>().LaunchTo(hitEO, addDamage);
        newArrow.layer = 0;
        for (int i = 0; i < newArrow.transform.childCount; i++)
        {
            newArrow.transform.GetChild(i).gameObject.layer = 0;
        }

        anim.SetBool("Attack", false);
    }


    private float swipeValue;
    public const float swipeEdge = 25;

    public float attackRate = 0.5f; // не акутально
    public float attackRange = 3f;
    public int disDurability = 2; // Забрана

    #region Сache

    public float aimRaduis = 0.75f;
    private RaycastHit[] _hitsCache = new RaycastHit[10];
    private List<EnvironmentObject> _eosCache = new List<EnvironmentObject>();

    #endregion

    /// <summary>
    /// Sphere-casts the crosshair's attack ray up to attackRange on all layers, ignoring triggers
    /// and anything under this object's root. It returns the first EnvironmentObject in the array's
    /// order unless an Animal appears, which wins at once, and hit always matches the returned
    /// object. Example: hits Tree, Rock, Animal give Tree first, then Animal replaces it and the
    /// loop stops; with no candidate, the result is null and hit is default.
    /// </summary>
    public EnvironmentObject GetHitted(out RaycastHit hit, float raduis = .2f)
    {
        EnvironmentObject eo = null;
        EnvironmentObject candidate;
        hit = new RaycastHit();
        foreach (var h in Physics.SphereCastAll(CrossHairIndicator.Instance.attackRay, raduis, attackRange,~0,QueryTriggerInteraction.Ignore))
        {
            if (h.transform.root == transform.root) continue;
            candidate = h.collider.GetComponentInParent<EnvironmentObject>() ?? h.collider.GetComponent<EnvironmentObject>();
            if (candidate == null) continue;

            if (eo == null || candidate.objectType == DamageType.Animal)
                hit = h;

            if (candidate.objectType == DamageType.Animal)
            {
                eo = candidate;
                break;
            }

            if (eo == null)
                eo = candidate;
        }

        return eo;
    }

    public int durability = 300;

    // Обычная атака
    private IEnumerator MeleeAttack()
    {
        // Raised on every tap, even when the next check drops the tap.
        if (meleAttack != null)
            meleAttack();

        if (anim.GetFloat("AttackMarker") > 0) yield break;
        anim.SetBool("Attack", true);

        // The hit lands when the swing reaches the 0.5 marker, and the Attack bool is cleared at
        // that point, before the target is sampled.
        while (anim.GetFloat("AttackMarker") < 0.5f)
            yield return 0;

        anim.SetBool("Attack", false);
        

        RaycastHit hit;
        // Uses a 0.3 radius, against 1 for the bow.
        EnvironmentObject hitEO = GetHitted(out hit, .3f);
        if (!hitEO) yield break;
        Debug.Log(hitEO.gameObject);
        hitEO.GetDamage(baseDamage + addDamage, damageType, transform, hit.point, hit.collider);
        SerifController.CreateSerif(hit, hitEO.objectType);
        
        if (Interface_TargetInfo.instance != null)
        {
            Interface_TargetInfo.instance.SetInto(hitEO.Health.Percents,
                hitEO.objectType.ToString());
        }
        // Sounds, particles and the hunter rating happen only when addDamage is above zero.
        if (addDamage > 0)
        {
            switch (hitEO.objectType)
            {
                case (DamageType.Tree):
                    if (treeParticle != null)
                        Destroy(Instantiate(treeParticle, hit.point, Quaternion.LookRotation(Vector3.up, hit.normal)), 5f);
                    _audioSource.PlayOneShot(HitTree[Random.Range(0, HitTree.Length)], SoundSystem.masterVolume);
                    break;
                case (DamageType.Rock):
                    if (stoneParticle != null)
                        Destroy(Instantiate(stoneParticle, hit.point, Quaternion.LookRotation(Vector3.up, hit.normal)),
                            5f);
                    _audioSource.PlayOneShot(HitRock[Random.Range(0, HitRock.Length)], SoundSystem.masterVolume);
                    break;
                case (DamageType.Animal):
                    if (animalParticle != null)
                        Destroy(
                            Instantiate(animalParticle, hit.point, Quaternion.LookRotation(Vector3.up, hit.normal)),
                            5f);
                    // A kill is counted when the animal's health is at or below zero after this
                    // hit.
                    if (hitEO.Health.Percents <= 0)
                        RatingController.Instance.ApplyValue(RatingType.HUNTERS);
                        break;
            }
        }
        // Example: with disDurability 2, a target whose objectType equals damageType costs 2 and
        // any other costs 4; a miss returns earlier and costs nothing.
        EquipSystem.Instance.DisDurability(disDurability*(hitEO.objectType != damageType ? 2 : 1));
    }


    /// <summary>
    /// Bucket use. A plain raycast from the camera, taken at tap time, picks the target. After the
    /// swing marker, a GameWater collider gives a drop at the hit point through its DB_Core and
    /// costs a flat 60 durability; anything else shows a tip.
    /// </summary>
    private IEnumerator takeWater()
    {
        RaycastHit hit;
        if (!Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, attackRange)) yield break;

        if (anim.GetFloat("AttackMarker") > 0) yield break;
        anim.SetBool("Attack", true);//Создаем анимацию
        while (anim.GetFloat("AttackMarker") < 0.5f)
            yield return 0;
        anim.SetBool("Attack", false);//отключаем тригер
        Debug.Log(hit.collider.name);

        if (hit.collider.GetComponent<GameWater>())
        {
            hit.collider.GetComponent<DB_Core>().GetDrop(hit.point);
            EquipSystem.Instance.DisDurability(60);
        }
        else
        {
            ShowTip(Localization.GetValueWithinCategory("Tips.", "You can't get water here."));
            yield return 0;
        }

        yield break;//все == выход
    }

    public IEnumerator FishingDelay()
    {
        // Real-time wait, so Time.timeScale does not stretch the 5 seconds.
        yield return new WaitForSecondsRealtime(5);
        isFishing = false; //Разрешаем закинуть снасть
    }

    //Рыбалка
    private IEnumerator Fishing()
    {
        if (isFishing)
        {
            yield break;
        }

        if (InventoryDB.inventoryDB.GetRecord((int)AllItems.Hook).count <= 0)
        {
            ShowTip(Localization.GetValueWithinCategory("Error.", "Not enough hooks"));
            StartCoroutine(FishingDelay());
            yield break;
        }

        var hits = Physics.RaycastAll(cameraTransform.position, cameraTransform.forward, attackRange);
        Debug.DrawRay(cameraTransform.position, cameraTransform.forward*attackRange, Color.red, 1);

        // Nothing within attackRange: the tip shows, no delay starts and isFishing stays false.
        if (hits.Length <= 0)
        {
            ShowTip(Localization.GetValueWithinCategory("Error.", CANT_FISHING_KEY));
            yield break;
        }

        // Water counts only if some hit is on a GameWater collider and no non-trigger hit lies
        // higher than it. Example: water at y 1 with a rock hit at y 1.4 on the same ray fails;
        // water alone passes.
        if (hits.Any(x => x.collider.GetComponent<GameWater>()
                          && !hits.Any(i => i.point.y > x.point.y && !i.collider.isTrigger)))
        {
            anim.SetBool("Attack", true);
            // After a 1.5 second cast delay a BowShoot clip plays and the fishing event starts;
            // FinishFishing later ends it.
            yield return new WaitForSeconds(1.5f);
            _audioSource.PlayOneShot(BowShoot[Random.Range(0, BowShoot.Length)], SoundSystem.masterVolume);
            GameEvents.EventManager.Instance.OnStartFishing();
        }
        else
        {
            ShowTip(Localization.GetValueWithinCategory("Error.", CANT_FISHING_KEY));
            anim.SetBool("Attack", false);
            StartCoroutine(FishingDelay());
        }

        // Set on both branches, so after a failed cast FishingDelay unlocks fishing again 5
        // seconds later.
        isFishing = true;
        yield return 0;
    }

    //Атака Факелом 
    private IEnumerator Torch()
    {
        // Lights the fire on the equipped item and, if no Burning loop is running, starts one.
        _fire = EquipSystem.Instance.db_item.GetComponent<SimpleGameFire>();
        _fire.IsFire = true;

        if (_burn == null) //Горит ли уже обьект или такого не существует 
        {
            _burn = Burning();
            StartCoroutine(_burn);
        }

        yield return 0;

        if (anim.GetFloat("AttackMarker") > 0) yield break;
        anim.SetBool("Attack", true);

        while (anim.GetFloat("AttackMarker") < 0.5f)
            yield return 0;

        anim.SetBool("Attack", false);

        RaycastHit hit;
        EnvironmentObject hitEO = GetHitted(out hit, .3f);

        // Same strike as MeleeAttack, but without the collider argument, the serif mark or
        // particles.
        if (hitEO)
        {
            hitEO.GetDamage(baseDamage + addDamage, damageType, transform, hit.point);

            if (Interface_TargetInfo.instance != null)
            {
                Interface_TargetInfo.instance.SetInto(hitEO.Health.Percents,
                    hitEO.objectType.ToString());
            }
            if (addDamage > 0)
            {
                switch (hitEO.objectType)
                {
                    case (GameItems.DamageType.Tree):
                        _audioSource.PlayOneShot(HitTree[Random.Range(0, HitTree.Length)], SoundSystem.masterVolume);
                        break;
                    case (GameItems.DamageType.Rock):
                        _audioSource.PlayOneShot(HitRock[Random.Range(0, HitRock.Length)], SoundSystem.masterVolume);
                        break;
                    case (GameItems.DamageType.Animal):
                        if (hitEO.Health.Percents <= 0)
                            RatingController.Instance.ApplyValue(RatingType.HUNTERS);
                        break;
                }
            }
            EquipSystem.Instance.DisDurability(disDurability*(hitEO.objectType != damageType ? 2 : 1));
        }
    }


    //Пока факел в руке он горит
    private IEnumerator Burning()
    {
        // Costs 1 durability per second while weaponType stays Torch; on exit it puts the fire out
        // and clears _burn so the next Torch use starts a new loop.
        while (weaponType == WeaponType.Torch)
        {
            yield return new WaitForSeconds(1);
            EquipSystem.Instance.DisDurability(1);
        }

        _fire.IsFire = false;
        _burn = null;
    }

    private void PlayerUpdate()
    {
        // Driven by PlayerStats.playerUpdate; Attack reads the swipe state set here.
        blockedSwipe = IsSwipe();
        GetCrossHair();
    }

    private void GetCrossHair()
    {
        if (!CrossHairIndicator.Instance) return;

        // The sweep distance is attackRange minus the radius, so the sphere's far edge stops at
        // attackRange: 2.25 of travel plus 0.75 radius reaches 3. At most 10 hits fit the cache,
        // and any more are dropped.
        int count = Physics.SphereCastNonAlloc(cameraTransform.position,
            aimRaduis,
            cameraTransform.forward,
            _hitsCache,
            attackRange - aimRaduis,
            ~0,
            QueryTriggerInteraction.Ignore);
        _eosCache.Clear();
        // With damage type NotAction nothing is collected, so the else branch clears the marker
        // and turns CanAttack off.
        if (damageType != DamageType.NotAction)
            for (int i = 0; i != count; i++)
            {
                var hit = _hitsCache[i];
                // Skips the player's own CharacterController.
                if (hit.collider == _Collider) continue;
                var eo = hit.transform.GetComponent<EnvironmentObject>()
                         ?? hit.transform.GetComponentInParent<EnvironmentObject>();
                if (eo) _eosCache.Add(eo);
            }

        CrossHairIndicator.Instance.AddState(CrossHairIndicator.CrossHairStates.CanAttack, true);

        if (_eosCache.Count > 0)
        {
            SmartAI ai = null;
            // A SmartAI in range gets the marker at its collider's bounds centre; other objects
            // alone clear the marker but leave CanAttack on.
            if (GetAiFromCache(ref ai))
                CrossHairIndicator.Instance.UpdateTarget(ai == null
                    ? _eosCache[0].transform.position + _eosCache[0].transform.up
                    : ai.rigidCollider.bounds.center);
            else CrossHairIndicator.Instance.Clear();

            if (damageType != DamageType.Animal)
                CrossHairIndicator.Instance.AddState(CrossHairIndicator.CrossHairStates.CanAttack, true);
        }
        else
        {
            CrossHairIndicator.Instance.Clear();
            CrossHairIndicator.Instance.AddState(CrossHairIndicator.CrossHairStates.CanAttack, false);
        }
    }

    /// <summary>
    /// Returns the first cached object that is a SmartAI; result is left untouched when there is
    /// none.
    /// </summary>
    private bool GetAiFromCache(ref SmartAI result)
    {
        for (int i = 0; i != _eosCache.Count; i++)
        {
            var ai = _eosCache[i] as SmartAI;
            if (!ai) continue;
            result = ai;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the absolute X and Y pointer movement of each update and reports a swipe once the total
    /// passes swipeEdge; releasing the attack button resets it. Example: moves of 10, 8 and 9 sum
    /// to 27, above 25, so taps stay blocked until the button is released, and that release frame
    /// reports no swipe.
    /// </summary>
    private bool IsSwipe()
    {
        swipeValue += Math.Abs(CnInputManager.GetAxis("MouseTouchX"));
        swipeValue += Math.Abs(CnInputManager.GetAxis("MouseTouchY"));

        if (CnInputManager.GetButtonUp(attackButtonName))
        {
            swipeValue = 0;
        }

        return swipeValue > swipeEdge;
    }

    private static Ray _ray;

    /// <summary>
    /// Static tap entry. pos is not read: the ray always comes from the camera's position and
    /// forward. It needs _instance from Start, not the lazy lookup.
    /// </summary>
    public static void OnClick(Vector3 pos)
    {
        if (!_instance)
        {
            Debug.Log("Plyaer Nof Found");
            return;
        }
        _ray.origin = _instance.cameraTransform.position;
        _ray.direction = _instance.cameraTransform.forward;

        instance.Attack(_ray);
    }

    /// <summary>
    /// Drops taps that end a swipe and taps made while an action is still running; it also skips
    /// the start on an inactive object, where Unity cannot start a coroutine.
    /// </summary>
    public void Attack(Ray ray)
    {
        if (blockedSwipe)
        {
            Debug.Log("Blocked by swipe");
            return;
        }

        // пропустить эту операцию в случае двойного щелчка;
        if (attack == null && gameObject.activeInHierarchy)
            StartCoroutine(SetAction());
    }

    /// <summary>
    /// Tells the animator which attack set to use, then runs the chosen coroutine inside this one
    /// through yield return, so the lines below run only after the action ends. WeaponType.Null
    /// leaves attack null and just waits a frame, and only non-Null actions raise OnAttackComplete.
    /// Any weapon type not listed falls to MeleeAttack.
    /// </summary>
    private IEnumerator SetAction()
    {
        anim.SetInteger("AttackGlobalType", (int) weaponType);

        switch (weaponType)
        {
            case WeaponType.Null:
                attack = null;
                break;

            case WeaponType.Bow:
                attack = BowAttack();
                break;

            case WeaponType.Torch:
                attack = Torch();
                break;

            case WeaponType.Fishing:
                attack = Fishing();
                break;
            case WeaponType.Bucket:
                attack = takeWater();
                break;
            case WeaponType.BuildMenuOpener:
                attack = BuildMenuOpener();
                break;
            default:
                attack = MeleeAttack();
                break;
        }

        yield return attack;

        attack = null;

        if (weaponType != WeaponType.Null)
        {
            GameEvents.EventManager.Instance.OnAttackComplete();
        }
    }

    /// <summary>
    /// Opens the build menu and finishes after one frame.
    /// </summary>
    private IEnumerator BuildMenuOpener()
    {
        Singleton<BuildMenu>.Instance.SetActiveMenu(true);
        yield return 0;
    }

    private void ShowTip(string message)
    {
        GameEvents.EventManager.Instance.SetTip(message);
    }
}
