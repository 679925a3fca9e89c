/*
 * Runs a scripted, step-by-step tutorial as one chain of coroutines that starts when PlayerStats
 * raises playerStart. The handlers subscribed in OnEnable mostly just set bool flags from game, UI
 * and trigger events. The tutorial coroutines poll those flags once per frame and move to the next
 * tip when a flag flips. Scripting is the main sequence: boat ride, use button, camera overview,
 * move and rotate, lion fight, crouching into the cave, taking the cube and returning to the boat.
 * HighlightObject places the backdrop and the gesture hint around whichever control is being
 * taught. When TutorialTrigger raises tutorialEnd, END marks the tutorial done in PlayerPrefs and
 * loads a new game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CnControls;
using Control;
using GameCook;
using GameEvents;
using GameItems;
using RootMotion;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Тут должны быть описаны все этапы обучения
/// </summary>
public class TutorialCore : MonoBehaviour
{

    #region StartFields
    /// <summary>
    /// Its position is where TeachMeGetBucket and TeachMeCook spawn a pointer while telling the
    /// player to walk to the cooking pot.
    /// </summary>
    [SerializeField]
    private Transform holdest;
    /// <summary>
    /// Gesture hint that HighlightObject re-parents and places one sibling above each taught
    /// control, so its parent changes many times during the tutorial.
    /// </summary>
    [SerializeField]
    private Transform gestureRoot;
    /// <summary>
    /// Backdrop that HighlightObject places one sibling below a control so it draws beneath it, and
    /// that Unhightlight hides; END reuses it as the fade-out image.
    /// </summary>
    [SerializeField]
    private Transform back;
    [SerializeField]
    private GameObject craftButton;
    [SerializeField]
    private GameObject craftMenuButton;
    [SerializeField]
    private GameObject CookingCanvasOpenButton;
    [SerializeField]
    private GameObject targetInfo;
    [SerializeField]
    private GameObject statsPanel;
    [SerializeField]
    private GameObject pauseButton;
    [SerializeField]
    private GameObject fastButtons;
    [SerializeField]
    private GameObject fasetUsage;
    /// <summary>
    /// Prefab spawned through SmartPool over each pickup target; every instance is parented to its
    /// item and handed to DB_Core.SetPointer so that DespawnPointer can remove it later.
    /// </summary>
    [SerializeField]
    private GameObject pointer;
    [SerializeField]
    private GameObject InventoryCanvas;
    [SerializeField]
    private GameObject GameCanvas;
    [SerializeField]
    private GameObject CookingCanvas;
    [SerializeField]
    private GameObject CraftTab;
    [SerializeField]
    private GameObject InventoryTab;
    [SerializeField]
    private GameObject ClosePlayerTabButton;
    [SerializeField]
    private GameObject InventoryTabButton;
    [SerializeField]
    private GameObject CrouchButton;
    [SerializeField]
    private GameObject AgrButton;
    /// <summary>
    /// Guide paths are shown while a step wants the player to walk somewhere and hidden once the
    /// step completes; a null pathToCave makes Scripting skip the Crouch step entirely.
    /// </summary>
    [SerializeField]
    private GameObject pathtoBananas;
    [SerializeField]
    private GameObject pathToCave;
    [SerializeField]
    private GameObject pathToPot;
    [SerializeField]
    private GameObject leaveTheCavePath;
    /// <summary>
    /// Camera waypoint arrays passed to CameraMover_Scr.CameraMoveEnum; an empty targetsForCam_0,
    /// islandOverviewPoints or targetsForCam_2 skips its camera move, because each of those calls
    /// is guarded by a length check.
    /// </summary>
    public Transform[] targetsForCam_0;
    public Transform[] islandOverviewPoints;
    public Transform[] targetsForCam_2;
    public Transform[] targetsForCam_3;
    /// <summary>
    /// TeachMeAttackLion turns the camera rig toward this creep and starts its IEUpdate coroutine.
    /// </summary>
    public TutorialCreep_Scr lionScr;
    /// <summary>
    /// The player is moved here once they have left the boat at the start of the island part.
    /// </summary>
    public Transform DropDot;

    /// <summary>
    /// Set once by TriggerScript.lionAgression; Scripting waits on it before starting the lion
    /// fight.
    /// </summary>
    private bool lionAgression;
    private bool descriprionClosed;
    private bool cubeEntered;
    /// <summary>
    /// RockFall moves this rock instantly to targetPosition.
    /// </summary>
    [SerializeField]
    private Transform rock;
    [SerializeField]
    private Transform targetPosition;
    /// <summary>
    /// Played on the first RockFall only, because RockFall nulls the field afterwards; later rock
    /// falls still move the rock but make no sound.
    /// </summary>
    [SerializeField]
    private AudioSource rockAs;
    #endregion

    #region Inner fildes

    /// <summary>
    /// Mirrors UserControl.OnSetAgresive, so unlike most flags it can go back to false;
    /// TeachMeChoping and TeachMeHunt wait for it to turn off again.
    /// </summary>
    [SerializeField]
    private bool isAgressive;
    private bool bucketFound;
    private bool crouched;
    private bool crouch;
    private bool attacked;
    //Sharp Stone
    private bool sharpStoneChoosedInventory;
    private bool sharpStoneChoosed;
    private bool sharpStoneCrafted;
    private bool SharpStoneHasBeenEquiped;
    /// <summary>
    /// Follows GameBoat.OnBoatSeat, so it returns to false when the player gets off the boat.
    /// </summary>
    private bool isOnBort;
    //Pass
    private bool pickupStone;
    private bool pickupStick;
    private bool bucketPickuped;
    private bool meatPickuped;
    private bool waterGathered;
    private bool freshWaterGained;
    private bool roastedMeatGained;
    //Banana
    private bool bananaWasTouched;
    private bool bananaChoosedInventory;
    private bool bananaHasBeenEated;
    //Bucket
    private bool bucketEquiped;
    //Water
    private bool freshWaterHasBeenDrinked;
    //Axe
    private bool axeChoosed;
    private bool axeCrafted;
    private bool axeChoosedInventory;
    private bool axeHasBeenEquiped;
    //PR Stick
    private bool prStickChoosed;
    private bool prStickCrafted;
    private bool prStickChoosedInventory;
    private bool prStickHasBeenEquiped;

    private bool pickupTree;
    private bool tentPlaced;
    private bool nextDay;

    /// <summary>
    /// The TimeTick coroutine currently running, kept so that ChangeTime can stop it before
    /// starting another.
    /// </summary>
    private IEnumerator timeTick;

    #endregion

    #region Massages

    /// <summary>
    /// Tip texts are passed to Localization.GetTutorialLane as the lookup text before they are
    /// shown with SetStaticTip.
    /// </summary>
    private const string massage_TapToAttack = "Tap the enemy to attack.";
    /// <summary>
    /// Set by the delegate that TeachMeUse attaches to UserControl.onUse.
    /// </summary>
    private bool useButtonClicked;
    private const string messageUse = "Tap the action button to interact with environment.";
    private const string Message_thereIsTheCave = "It seems there is a cave forward!";

    #endregion

    /// <summary>
    /// Most of these are static events, which keep a reference to this component until it
    /// unsubscribes; EventManager.Instance must already exist when the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        PlayerStats.playerStart += PlayerStart;
        EventManager.Instance.onItemAdded += OnItemAdded;
        CraftManager.setInfo += CheckCraftItemChoose;
        GameItems.ContextMenu.onChooseItem += OnInvetoryItemChoose;
        EventManager.Instance.onEquip += LisenItemOnEqiup;
        EventManager.Instance.onEat += LisenItemOnEat;
        GameBoat.OnBoatSeat += IsOnBort;
        TutorialTrigger.tutorialEnd += EndTutorial;
        PlayerAttack.meleAttack += Attacked;
        EventManager.Instance.nextDay += IsNextDay;
        TriggerScript.crouch += EnableCrouch;
        UserControl.onSetCrouch += SetChouched;
        TriggerScript.bucket += BucketFound;
        UserControl.OnSetAgresive += SetAgresive;
        TriggerScript.rockFall += RockFall;
        TriggerScript.cubeEnter += CubeEnter;
        ItemDescription.onDesctiprionClose += DescriprionClosed;
        TriggerScript.lionAgression += LionAgression;
    }

    /// <summary>
    /// Removes each subscription made in OnEnable, one for one; any new subscription there needs
    /// its matching removal here.
    /// </summary>
    private void OnDisable()
    {
        TriggerScript.lionAgression -= LionAgression;
        TutorialTrigger.tutorialEnd -= EndTutorial;
        GameBoat.OnBoatSeat -= IsOnBort;
        PlayerStats.playerStart -= PlayerStart;
        TriggerScript.crouch -= EnableCrouch;
        EventManager.Instance.onItemAdded -= OnItemAdded;
        CraftManager.setInfo -= CheckCraftItemChoose;
        GameItems.ContextMenu.onChooseItem -= OnInvetoryItemChoose;
        EventManager.Instance.onEquip -= LisenItemOnEqiup;
        EventManager.Instance.onEat -= LisenItemOnEat;
        PlayerAttack.meleAttack -= Attacked;
        EventManager.Instance.nextDay -= IsNextDay;
        UserControl.onSetCrouch -= SetChouched;
        TriggerScript.bucket -= BucketFound;
        UserControl.OnSetAgresive -= SetAgresive;
        TriggerScript.rockFall -= RockFall;
        TriggerScript.cubeEnter -= CubeEnter;
        ItemDescription.onDesctiprionClose -= DescriprionClosed;
    }

    private void LionAgression()
    {
        lionAgression = true;
    }

    /// <summary>
    /// Closing an item description is the condition that ends TeachMePiclup.
    /// </summary>
    private void DescriprionClosed()
    {
        Debug.Log("DescriprionClosed");
        descriprionClosed = true;
    }

    private void CubeEnter()
    {
        cubeEntered = true;
    }

    /// <summary>
    /// Teleports the rock in a single assignment, with no animation. The audio source is used once
    /// and then dropped.
    /// </summary>
    private void RockFall()
    {
        rock.position = targetPosition.position;

        if (rockAs != null)
        {
            rockAs.Play();
            rockAs = null;
        }
    }

    /// <summary>
    /// The parameter shadows the field, so this.isAgressive is needed to write to the field.
    /// </summary>
    private void SetAgresive(bool isAgressive)
    {
        this.isAgressive = isAgressive;
    }

    private void BucketFound()
    {
        bucketFound = true;
    }

    /// <summary>
    /// Every onSetCrouch call sets crouched to true whatever state is passed, and Crouch waits on
    /// that flag.
    /// </summary>
    private void SetChouched(bool state)
    {
        crouched = true;
    }

    private void EndTutorial()
    {
        StartCoroutine(END());
    }

    /// <summary>
    /// Saves Tutorial = 1 first, then waits one frame. It moves the backdrop under GameCanvas,
    /// makes it fully transparent, runs ExclusiveAddingItems.AlphaFade on it, and only after that
    /// coroutine finishes loads GameScene as a new game.
    /// </summary>
    IEnumerator END()
    {
        PlayerPrefs.SetFloat("Tutorial", 1);
        yield return null;
        back.SetParent(GameCanvas.transform);
        back.gameObject.SetActive(true);
        UnityEngine.UI.Image img = back.GetComponent<Image>();
        img.color = Color.clear;
        yield return ExclusiveAddingItems.AlphaFade(img, true);

        LevelLoader.Instance.NewGame("GameScene");
    }

    /// <summary>
    /// Shows the crouch button and sets crouch so that Crouch moves on to its highlight. After 3
    /// seconds Sit switches the toggle on by itself. Invoke looks the method up by its string name,
    /// so renaming Sit breaks this without a compile error.
    /// </summary>
    private void EnableCrouch()
    {
        CrouchButton.SetActive(true);
        crouch = true;
        Invoke("Sit", 3f);
    }

    private void Sit()
    {
        // Setting Toggle.isOn raises the toggle's onValueChanged when the value actually changes.
        CrouchButton.GetComponent<Toggle>().isOn = true;
    }

    private void Attacked()
    {
        attacked = true;
    }

    private void IsNextDay()
    {
        nextDay = true;
    }

    private void IsOnBort(bool states)
    {
        isOnBort = states;
    }

    /// <summary>
    /// Maps an equipped item id to its flag; any other id is ignored.
    /// </summary>
    private void LisenItemOnEqiup(int id)
    {
        if (id == (int)AllItems.MakeshiftStoneAxe)
            axeHasBeenEquiped = true;
        if (id == (int)AllItems.ProcessedStick)
            prStickHasBeenEquiped = true;
        if (id == (int)AllItems.Bucket)
            bucketEquiped = true;
    }

    /// <summary>
    /// Marks the banana or fresh water as consumed; other ids are ignored.
    /// </summary>
    private void LisenItemOnEat(int id)
    {
        if (id == (int)AllItems.Banana)
            bananaHasBeenEated = true;
        if (id == (int)AllItems.FreshWater)
            freshWaterHasBeenDrinked = true;
    }

    /// <summary>
    /// Records items tapped in the inventory context menu; only the axe and banana are tracked.
    /// </summary>
    private void OnInvetoryItemChoose(int id)
    {
        if (id == (int)AllItems.MakeshiftStoneAxe)
            axeChoosedInventory = true;
        if (id == (int)AllItems.Banana)
            bananaChoosedInventory = true;
    }

    /// <summary>
    /// Records the recipe chosen in the craft menu; only the axe and processed stick are tracked.
    /// </summary>
    private void CheckCraftItemChoose(int itemId)
    {
        if (itemId == (int)AllItems.MakeshiftStoneAxe)
            axeChoosed = true;
        if (itemId == (int)AllItems.ProcessedStick)
            prStickChoosed = true;
    }

    /// <summary>
    /// The nested switch in default gives the same result as one flat switch: each listed id sets
    /// its flag and any other id is ignored. A tent being added counts as tentPlaced, and a log
    /// being added counts as the tree having been chopped.
    /// </summary>
    private void OnItemAdded(int id)
    {
        switch (id)
        {
            case (int)AllItems.Stone:
                pickupStone = true;
                break;
            case (int)AllItems.Stick:
                pickupStick = true;
                break;
            case (int)AllItems.Bucket:
                bucketPickuped = true;
                break;
            case (int)AllItems.Meat:
                meatPickuped = true;
                break;
            case (int)AllItems.BadWater:
                waterGathered = true;
                break;
            case (int)AllItems.FreshWater:
                freshWaterGained = true;
                break;
            case (int)AllItems.RoastedMeat:
                roastedMeatGained = true;
                break;
            case (int)AllItems.Banana:
                bananaWasTouched = true;
                break;
            default:
                switch (id)
                {
                    case (int)AllItems.Tent:
                        tentPlaced = true;
                        break;
                    case (int)AllItems.MakeshiftStoneAxe:
                        axeCrafted = true;
                        break;
                    case (int)AllItems.ProcessedStick:
                        prStickCrafted = true;
                        break;
                    case (int)AllItems.Log:
                        pickupTree = true;
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Attached to PickupTrigger.pickupTriggerEnter while the pointer steps run; its body is empty,
    /// so the collider is not used.
    /// </summary>
    private void SetPickupTip(Collider col)
    {
    }

    /// <summary>
    /// Entry point of the tutorial; Scripting itself waits until GameCanvas is active.
    /// </summary>
    private void PlayerStart()
    {
        StartCoroutine(Scripting());
    }

    /// <summary>
    /// The pause button is switched opposite to the rest, so SetActiveAll(false) hides the controls
    /// and HUD panels and shows the pause button.
    /// </summary>
    private void SetActiveAll(bool state)
    {
        InterfaceController.Instance._playerControls.SetAcive(state);
        targetInfo.SetActive(state);
        statsPanel.SetActive(state);
        pauseButton.SetActive(!state);
        fastButtons.SetActive(state);
        fasetUsage.SetActive(state);
    }

    /// <summary>
    /// Moves the sky cycle's Hour forward by deltaTime × timeSpeed each frame until it reaches
    /// time. For example, with speed 0.1 going from 10 to 16 takes 6 / 0.1 = 60 seconds. The loop
    /// only moves forward, so a target at or below the current hour ends at once. At the end it
    /// clears timeTick.
    /// </summary>
    IEnumerator TimeTick(int time, float timeSpeed)
    {
        while (TOD_Sky.Instance.Cycle.Hour < time)
        {
            TOD_Sky.Instance.Cycle.Hour += Time.deltaTime * timeSpeed;
            yield return null;
        }

        StopCoroutine(timeTick);
        timeTick = null;
    }

    /// <summary>
    /// Stops any earlier tick first so that two coroutines never advance Hour at the same moment;
    /// the new one always runs at speed 0.1.
    /// </summary>
    private void ChangeTime(int newTime)
    {
        if (timeTick != null)
        {
            StopCoroutine(timeTick);
            timeTick = null;
        }

        timeTick = TimeTick(newTime, 0.1f);
        StartCoroutine(timeTick);
    }

    /// <summary>
    /// Pushes the boat for 5 seconds: the vector (0,0,1) for the first 3 seconds, then (0.5,0,1)
    /// for the last 2. It needs a GameBoat to exist in the scene.
    /// </summary>
    IEnumerator StartMove()
    {
        GameBoat b = FindObjectOfType<GameBoat>();
        float t = 0;
        while (t < 5)
        {
            b.RigidbodyMove(new Vector3(t > 3 ? .5f : 0, 0, 1));
            t += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Hides the touch pad, equips the axe and turns the camera rig toward the lion. It hides the
    /// canvas, starts the camera path and the lion's update without waiting for them, then waits
    /// until Time.timeScale falls to 0.05 or lower; this class never sets timeScale. After that it
    /// shows the tip and controls, waits for aggressive mode, and highlights the touch pad. It
    /// finishes once timeScale is exactly 1 again.
    /// </summary>
    IEnumerator TeachMeAttackLion()
    {
        InterfaceController.Instance._playerControls.touchPad.SetActive(false);
        EquipSystem.Instance.EquipItemFromSave((int)AllItems.MakeshiftStoneAxe);
        Camera.main.transform.parent.LookAt(lionScr.transform);
        GameCanvas.SetActive(false);
        if (targetsForCam_0.Length > 0)
        {
            StartCoroutine(CameraMover_Scr.CameraMoveEnum(targetsForCam_0, 5));
        }
        StartCoroutine(lionScr.IEUpdate());
        while (Time.timeScale > 0.05f)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane(massage_TapToAttack));
        GameCanvas.SetActive(true);
        InterfaceController.Instance._playerControls.controls.SetActive(true);
        InterfaceController.Instance._playerControls.touchPad.SetActive(true);
        while (isAgressive == false)
        {
            yield return null;
        }
        HighlightObject(InterfaceController.Instance._playerControls.touchPad.transform, gestureRoot, 1);
        GameCanvas.SetActive(true);
        while (Time.timeScale != 1)
        {
            yield return null;
        }
        InterfaceController.Instance._playerControls.touchPad.SetActive(true);
        GoogleAnalyticsService.SendEvent("Tutorial", "KillLion");
    }

    /// <summary>
    /// Shows the use button, puts the backdrop under it, adds a move effect and parents the gesture
    /// hint to the button so they move together. It finishes on the first onUse.
    /// </summary>
    IEnumerator TeachMeUse()
    {
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane(messageUse));
        // Kept in a variable so the same delegate instance can be removed from the static onUse
        // event afterwards; a new lambda would not match and would stay subscribed.
        Action tap = delegate { useButtonClicked = true; };
        UserControl.onUse += tap;
        InterfaceController.Instance._playerControls.use.SetActive(true);
        HighlightObject(InterfaceController.Instance._playerControls.use.transform, back, -1);
        EffectController.instance.CreateMove(InterfaceController.Instance._playerControls.use, new Vector2(-0.5f, 0.5f), InterfaceController.Instance._playerControls.use.transform as RectTransform);
        HighlightObject(InterfaceController.Instance._playerControls.use.transform, gestureRoot, 1, true);
        while (useButtonClicked == false)
        {
            yield return null;
        }
        UserControl.onUse -= tap;
        back.gameObject.SetActive(false);
    }

    /// <summary>
    /// Main tutorial sequence. Each yield return waits for the nested step to finish before the
    /// next line runs, while plain StartCoroutine calls run alongside it.
    /// </summary>
    IEnumerator Scripting()
    {
        // Nothing else runs until GameCanvas is active.
        while (GameCanvas.activeSelf == false)
        {
            yield return null;
        }
        ContentManager.backGroundMode = true;
        UserControl.Instance.SetAgresive(true);
        CrouchButton.SetActive(false);
        yield return null;
        PlayerStats.instance.SetMaxStats();
        SetActiveAll(false);
        // Puts the player on the boat through GameBoat.Use before the scripted ride in StartMove.
        ImidiateToBoat();
        GoogleAnalyticsService.SendEvent("Tutorial", "Start");
        GameCanvas.SetActive(false);
        yield return StartMove();
        GameCanvas.SetActive(true);
        yield return TeachMeUse();
        // The player counts as still aboard while their transform is parented directly to the
        // boat; the boat is looked up again every frame.
        while (PlayerStats.instance.transform.parent == FindObjectOfType<GameBoat>().transform)
        {
            yield return null;
        }
        GoogleAnalyticsService.SendEvent("Tutorial", "TeachMeUse");
        // Teleports the player to the drop point once they leave the boat, whatever spot they left
        // it from.
        PlayerStats.instance.transform.position = DropDot.position;
        yield return null;


        GameCanvas.SetActive(false);

        if (islandOverviewPoints.Length > 0)
        {
            yield return CameraMover_Scr.CameraMoveEnum(islandOverviewPoints, 7);
        }
        GameCanvas.SetActive(true);
        yield return TeachMeMove();
        GoogleAnalyticsService.SendEvent("Tutorial", "TeachMeMove");
        yield return TeachMeRotate();
        GoogleAnalyticsService.SendEvent("Tutorial", "TeachMeRotate");

        // The lion lesson starts only after TriggerScript.lionAgression has fired.
        while (lionAgression == false)
        {
            yield return null;
        }

        yield return TeachMeAttackLion();

        yield return new WaitForSeconds(3);

        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane(Message_thereIsTheCave));

        GameCanvas.SetActive(false);
        if (targetsForCam_2.Length > 0)
        {
            yield return CameraMover_Scr.CameraMoveEnum(targetsForCam_2, 3);
        }
        GameCanvas.SetActive(true);
        // The analytics event below is sent even when the crouch step is skipped.
        if (pathToCave != null)
            yield return Crouch();
        GoogleAnalyticsService.SendEvent("Tutorial", "Crouch");
        // The clock runs toward 16:00 in the background while the next steps go on.
        ChangeTime(16);
        yield return TeachMePiclup();
        yield return new WaitForSeconds(1);

        // The camera move is not awaited, so the boat tip shows while the camera is still moving.
        StartCoroutine(CameraMover_Scr.CameraMoveEnum(targetsForCam_3, 3));
        yield return TeachMeBoating();
        GoogleAnalyticsService.SendEvent("Tutorial", "TeachMeBoating");
        // After the boat lesson the clock is sent toward 14:00. As TimeTick only moves forward,
        // this has no effect if the hour is already 14 or later.
        ChangeTime(14);
    }

    /// <summary>
    /// The tip asks for the cube, but the step ends only when an item description is closed.
    /// </summary>
    IEnumerator TeachMePiclup()
    {
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Take the cube."));

        while (descriprionClosed == false)
        {
            yield return null;
        }
    }


    private static void ImidiateToBoat()
    {
        GameObject.FindObjectOfType<GameBoat>().Use();
    }

    /// <summary>
    /// Puts the backdrop below the joystick and the gesture hint above it, then waits for
    /// MoveCheck.
    /// </summary>
    IEnumerator TeachMeMove()
    {
        InterfaceController.Instance._playerControls.joystick.SetActive(true);
        HighlightObject(InterfaceController.Instance._playerControls.joystick.transform, back, -1);
        HighlightObject(InterfaceController.Instance._playerControls.joystick.transform, gestureRoot, 1);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Slide to move."));
        yield return MoveCheck();
    }

    IEnumerator TeachMeRotate()
    {
        InterfaceController.Instance._playerControls.touchPad.SetActive(true);
        HighlightObject(InterfaceController.Instance._playerControls.touchPad.transform, gestureRoot, 1);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Slide to Rotate."));
        yield return RotateCheck();
    }

    /// <summary>
    /// Places objTransform as a sibling of the target at the target's index plus priority. For
    /// example, with the target at index 3, priority 1 gives index 4 (drawn on top) and priority -1
    /// gives index 2 (drawn beneath). Only priority 1 copies the target's position. With setParent
    /// the object is then parented to the target so it follows it.
    /// </summary>
    private void HighlightObject(Transform targetTranform, Transform objTransform, int priority, bool setParent = false)
    {
        objTransform.gameObject.SetActive(true);
        objTransform.SetParent(targetTranform.parent);
        objTransform.SetSiblingIndex(targetTranform.GetSiblingIndex() + priority);
        if (priority == 1)
        {
            objTransform.position = targetTranform.position;
        }
        if (setParent == true)
        {
            objTransform.SetParent(targetTranform);
        }
        // SetParent keeps the world scale by changing localScale, so the scale is reset to one
        // after the re-parenting.
        objTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Finds every DB_Core whose first item is a banana, so every found object needs at least one
    /// item. It marks each with a pointer and waits until a banana is added. It then removes the
    /// pointers and leads the player through the menu, the inventory, choosing and eating. Finally
    /// it shows the stats and restores the default stats.
    /// </summary>
    IEnumerator TeachMeTouchingAnyBananas()
    {
        pathtoBananas.SetActive(true);
        PickupTrigger.pickupTriggerEnter += this.SetPickupTip;
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Take a banana"));
        // ToList takes a snapshot, so the despawn loop below visits the same objects that received
        // pointers.
        List<DB_Core> coll =
            FindObjectsOfType<DB_Core>().Where((item) => (item.items[0].id == (int)AllItems.Banana)).ToList();

        foreach (DB_Core element in coll)
        {
            var pt = SmartPool.Instance.Spawn(pointer, element.transform.position, Quaternion.identity);
            pt.transform.parent = element.transform;
            element.SetPointer(pt);
        }

        while (bananaWasTouched == false)
        {
            yield return null;
        }

        foreach (var item in coll)
        {
            item.DespawnPointer();
        }

        PickupTrigger.pickupTriggerEnter -= this.SetPickupTip;
        pathtoBananas.SetActive(false);
        yield return TeachMeOpenPlayerMenu();
        yield return TeachMeOpenInventory();
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Tap on banana to eating it"));
        while (bananaChoosedInventory == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Eat it"));
        while (bananaHasBeenEated == false)
        {
            yield return null;
        }
        statsPanel.SetActive(true);
        PlayerStats.instance.SetDefaultStats();
        yield return OpenGameScreen();
    }

    /// <summary>
    /// Shows the path to the cave and waits for the crouch trigger (EnableCrouch). It then animates
    /// and highlights the crouch button and waits until a crouch toggle has happened.
    /// </summary>
    IEnumerator Crouch()
    {
        pathToCave.SetActive(true);
        while (crouch == false)
        {
            yield return null;
        }
        RootMotion.Singleton<EffectController>.instance.CreateMove(CrouchButton, new Vector2(-0.5f, 0.5f), CrouchButton.transform as RectTransform);
        HighlightObject(CrouchButton.transform, gestureRoot, 1, true);
        while (crouched == false)
        {
            yield return null;
        }
        pathToCave.SetActive(false);
    }


    /// <summary>
    /// Long chain: find and take the bucket, equip it and gather water. Then walk to the pot until
    /// CraftManager.nearestPot is set, open cooking and choose fresh water, cook it and drink it.
    /// It ends back on the game screen.
    /// </summary>
    IEnumerator TeachMeGetBucket()
    {
        while (bucketFound == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("WOW! Its a bucket!"));
        while (bucketPickuped == false)
        {
            yield return null;
        }
        yield return TeachMeOpenPlayerMenu();
        yield return TeachMeOpenInventory();
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Equip bucket"));
        while (bucketEquiped == false)
        {
            yield return null;
        }
        InterfaceController.Instance._playerControls.controls.SetActive(true);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Tap on any water."));
        while (waterGathered == false)
        {
            yield return null;
        }
        PlayerStats.instance.SetDefaultStats();
        pathToPot.SetActive(true);
        GameObject currentPointer = SmartPool.Instance.Spawn(pointer, holdest.transform.position, Quaternion.identity);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Come to") + " " + Localization.GetItemName("CookingPot"));
        while (GameItems.CraftManager.nearestPot == null)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Open cooking menu"));
        pathToPot.SetActive(false);
        HighlightObject(CookingCanvasOpenButton.transform, gestureRoot, 1);
        while (CookingCanvas.activeSelf == false)
        {
            yield return null;
        }
        SmartPool.Instance.Despawn(currentPointer);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Choose") + " " + Localization.GetItemName(AllItems.FreshWater.ToString()));
        // activeCookingSlot is checked for null first so the next loop can read items[0] without
        // failing.
        while (CookingSystem.instance.activeCookingSlot == null)
        {
            yield return null;
        }
        while (CookingSystem.instance.activeCookingSlot.items[0].id != (int)AllItems.FreshWater)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Press cook button"));
        while (freshWaterGained == false)
        {
            yield return null;
        }
        yield return TeachMeOpenPlayerMenu();
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Drink pure water"));
        while (freshWaterHasBeenDrinked == false)
        {
            yield return null;
        }
        yield return OpenGameScreen();
    }

    /// <summary>
    /// Crafts the axe in stages: choose the axe recipe, then the sharp stone, collect stones and
    /// craft, collect sticks, then choose the axe again, craft it and equip it. CreatSlots is
    /// called with 3 before the first choice.
    /// </summary>
    IEnumerator TeachMeCraftAxe()
    {
        Debug.Log("TeachMeCraftAxe");
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("You need axe"));
        yield return new WaitForSeconds(3);
        yield return TeachMeOpenPlayerMenu();
        yield return TeachMeOpenCraft();

        CraftManager.instance.CreatSlots(3);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Find axe and tap on it."));
        while (axeChoosed == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Axe need a sharp stown, find it"));
        while (sharpStoneChoosed == false)
        {
            yield return null;
        }
        yield return OpenGameScreen();
        PickupTrigger.pickupTriggerEnter += this.SetPickupTip;
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("You need a stown for assembly"));

        // This query is lazy, so the despawn loop below runs FindObjectsOfType again and only
        // reaches stones that still exist at that moment.
        IEnumerable<GameItems.DB_Core> coll =
            FindObjectsOfType<GameItems.DB_Core>().Where((item) => (item.items[0].id == (int)AllItems.Stone));

        foreach (GameItems.DB_Core element in coll)
        {
            var pt = SmartPool.Instance.Spawn(pointer, element.transform.position, Quaternion.identity);
            pt.transform.parent = element.transform;
            element.SetPointer(pt);
        }

        while (pickupStone == false)
        {
            yield return null;
        }

        foreach (var item in coll)
        {
            item.DespawnPointer();
        }

        PickupTrigger.pickupTriggerEnter -= this.SetPickupTip;
        yield return TeachMeOpenPlayerMenu();
        yield return TeachMeOpenCraft();

        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Press craft button."));

        HighlightObject(craftButton.transform, gestureRoot, 1);

        while (sharpStoneCrafted == false)
        {
            yield return null;
        }


        PickupTrigger.pickupTriggerEnter += this.SetPickupTip;
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Find 2 sticks"));

        List<GameItems.DB_Core> stickCollection =
            FindObjectsOfType<GameItems.DB_Core>().Where((item) => (item.items[0].id == (int)AllItems.Stick)).ToList();

        foreach (GameItems.DB_Core element in stickCollection)
        {
            var pt = SmartPool.Instance.Spawn(pointer, element.transform.position, Quaternion.identity);
            pt.transform.parent = element.transform;
            element.SetPointer(pt);
        }

        while (pickupStick == false)
        {
            yield return null;
        }

        foreach (var item in stickCollection)
        {
            item.DespawnPointer();
        }

        PickupTrigger.pickupTriggerEnter -= this.SetPickupTip;
        yield return TeachMeOpenPlayerMenu();
        yield return TeachMeOpenCraft();
        // Cleared because the first axe selection has already set it; the player must choose the
        // axe again after gathering the sticks.
        axeChoosed = false;

        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Find axe and tap on it."));
        while (axeChoosed == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Press craft button."));

        HighlightObject(craftButton.transform, gestureRoot, 1);

        while (axeCrafted == false)
        {
            yield return null;
        }
        yield return TeachMeOpenInventory();
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Tap on axe to equip it."));
        while (axeChoosedInventory == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("equip"));
        while (axeHasBeenEquiped == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Shows the exit path and waits for battle mode. Adding a log counts as the tree being
    /// chopped. The step then waits until battle mode is switched off again.
    /// </summary>
    IEnumerator TeachMeChoping()
    {
        leaveTheCavePath.SetActive(true);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Leave tha cave!"));
        yield return new WaitForSeconds(3);
        fasetUsage.SetActive(true);
        HighlightObject(AgrButton.transform, gestureRoot, 1);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Turn on battle mode"));
        while (isAgressive == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Tap on tree for chope"));
        while (pickupTree == false)
        {
            yield return null;
        }
        leaveTheCavePath.SetActive(false);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Turn off agressive mode."));
        HighlightObject(AgrButton.transform, gestureRoot, 1);

        while (isAgressive == true)
        {
            yield return null;
        }
    }

    /// <summary>
    /// A tent being added ends the first wait. The day counter is then forced to 1, and the step
    /// waits until it reaches 2, meaning the player has slept through to the next day.
    /// </summary>
    IEnumerator TeachMePlacing()
    {
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Find more stick and craft a tent"));
        while (tentPlaced == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Build it and sleep"));
        TOD_Sky.Instance.Cycle.Day = 1;

        while (TOD_Sky.Instance.Cycle.Day < 2)
        {
            yield return null;
        }
    }

    /// <summary>
    /// attacked is cleared only after battle mode is on, so melee attacks made earlier do not
    /// complete this step.
    /// </summary>
    IEnumerator TeachMeAttack()
    {
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Hunting..."));
        yield return new WaitForSeconds(3);
        HighlightObject(AgrButton.transform, gestureRoot, 1);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Turn on battle mode"));
        while (isAgressive == false)
        {
            yield return null;
        }
        attacked = false;
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Tap on any object to attack."));

        while (attacked == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Waits for meat to be added, then for battle mode to be switched off.
    /// </summary>
    IEnumerator TeachMeHunt()
    {
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Try to find some") + " " + Localization.GetItemName("Meat"));
        while (meatPickuped == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Turn off agressive mode."));
        while (isAgressive == true)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Finishes as soon as the player sits in the boat; the last tip stays on screen after that.
    /// </summary>
    IEnumerator TeachMeBoating()
    {
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Leave the cave and come to boat."));
        while (isOnBort == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Leave this island."));
    }

    /// <summary>
    /// Hides the tips once the sharp stone is chosen in the inventory, then waits for it to be
    /// equipped.
    /// </summary>
    IEnumerator TeachMeEquipSharpStone()
    {
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Tap on sharp stone to equip it."));
        while (sharpStoneChoosedInventory == false)
        {
            yield return null;
        }
        TipsController.instance.SetActive(false);
        while (SharpStoneHasBeenEquiped == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Same pot-and-cooking flow as the water part of TeachMeGetBucket, but for roasted meat. The
    /// final tip is followed by a second wait on roastedMeatGained.
    /// </summary>
    IEnumerator TeachMeCook()
    {
        statsPanel.SetActive(true);
        PlayerStats.instance.SetDefaultStats();
        GameObject currentPointer = SmartPool.Instance.Spawn(pointer, holdest.transform.position, Quaternion.identity);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Come to") + " " + Localization.GetItemName("CookingPot"));
        while (GameItems.CraftManager.nearestPot == null)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Open cooking menu"));
        HighlightObject(CookingCanvasOpenButton.transform, gestureRoot, 1);
        while (CookingCanvas.activeSelf == false)
        {
            yield return null;
        }
        SmartPool.Instance.Despawn(currentPointer);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Choose") + " " + Localization.GetItemName(AllItems.RoastedMeat.ToString()));
        while (CookingSystem.instance.activeCookingSlot == null)
        {
            yield return null;
        }
        Debug.Log("!!!!!!!!!!");
        while (CookingSystem.instance.activeCookingSlot.items[0].id != (int)AllItems.RoastedMeat)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Press cook button"));
        while (roastedMeatGained == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Выпей воду"));
        while (roastedMeatGained == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Creates 3 craft slots, then waits for the sharp stone to be chosen and crafted, highlighting
    /// the craft button in between.
    /// </summary>
    IEnumerator TeachMeCraftSHarpStone()
    {
        CraftManager.instance.CreatSlots(3);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Find") + " "
        + Localization.GetItemName("SharpStone") + " "
        + Localization.GetTutorialLane("and tap on it."));
        while (sharpStoneChoosed == false)
        {
            yield return null;
        }
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Press craft button."));

        HighlightObject(craftButton.transform, gestureRoot, 1);

        while (sharpStoneCrafted == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Marks every stone item with a pointer and removes all those pointers after the first stone
    /// is added.
    /// </summary>
    IEnumerator TeachMePickup()
    {
        PickupTrigger.pickupTriggerEnter += this.SetPickupTip;
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Come to stone."));
        List<GameItems.DB_Core> coll =
            FindObjectsOfType<GameItems.DB_Core>().Where((item) => (item.items[0].id == (int)AllItems.Stone)).ToList();

        foreach (GameItems.DB_Core element in coll)
        {
            var pt = SmartPool.Instance.Spawn(pointer, element.transform.position, Quaternion.identity);
            pt.transform.parent = element.transform;
            element.SetPointer(pt);
        }

        while (pickupStone == false)
        {
            yield return null;
        }

        foreach (var item in coll)
        {
            item.DespawnPointer();
        }

        PickupTrigger.pickupTriggerEnter -= this.SetPickupTip;
    }

    /// <summary>
    /// Places the backdrop below the quick buttons and the gesture hint above them, then waits
    /// until InventoryCanvas opens. Only the backdrop is hidden afterwards; the gesture hint stays
    /// until the next HighlightObject moves it.
    /// </summary>
    IEnumerator TeachMeOpenPlayerMenu()
    {
        HighlightObject(fastButtons.transform, back, -1);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Open game menu."));
        fastButtons.SetActive(true);
        HighlightObject(fastButtons.transform, gestureRoot, 1);
        while (InventoryCanvas.activeSelf == false)
        {
            yield return null;
        }
        Unhightlight();
    }

    IEnumerator TeachMeOpenInventory()
    {
        // The tab is hidden first so the wait can only end after the player opens it again
        // themselves.
        InventoryTab.SetActive(false);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Open Inventory panel."));
        HighlightObject(InventoryTabButton.transform, gestureRoot, 1);
        while (InventoryTab.activeSelf == false)
        {
            yield return null;
        }
    }

    IEnumerator TeachMeOpenCraft()
    {
        // Hidden first for the same reason as the inventory tab, so the player must open the craft
        // tab.
        CraftTab.SetActive(false);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Open craft menu."));
        HighlightObject(craftMenuButton.transform, gestureRoot, 1);
        while (CraftTab.activeSelf == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Finishes when GameCanvas is active, which means the player has closed the player tab.
    /// </summary>
    IEnumerator OpenGameScreen()
    {
        HighlightObject(ClosePlayerTabButton.transform, gestureRoot, 1);
        EventManager.Instance.SetStaticTip(Localization.GetTutorialLane("Go back to Game Screen."));
        while (GameCanvas.activeSelf == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Adds up the frames where both move axes are non-zero at the same time; a pure horizontal or
    /// pure vertical slide does not count. The frames need not be in a row. It ends once more than
    /// 1 second has built up, about 61 frames at 60 fps.
    /// </summary>
    IEnumerator MoveCheck()
    {
        float currentTime = 0f;

        while (true)
        {
            if (CnInputManager.GetAxis(ThirdPersonUserControl.instance.horizontalAxisMove) != 0 && CnInputManager.GetAxis(ThirdPersonUserControl.instance.verticalAxisMove) != 0)
            {
                currentTime += Time.deltaTime;
                Unhightlight();
            }
            if (currentTime > 1)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Hides only the backdrop; the gesture hint is left as it is.
    /// </summary>
    private void Unhightlight()
    {
        back.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same check as MoveCheck but on the camera axes, and it needs only more than 0.5 seconds of
    /// two-axis input, about 31 frames at 60 fps.
    /// </summary>
    IEnumerator RotateCheck()
    {
        float currentTime = 0f;

        while (true)
        {
            if (CnInputManager.GetAxis(ThirdPersonUserControl.instance.horizontalAxisCamera) != 0 && CnInputManager.GetAxis(ThirdPersonUserControl.instance.verticalAxisCamera) != 0)
            {
                currentTime += Time.deltaTime;
                Unhightlight();
            }
            if (currentTime > 0.5f)
            {
                break;
            }
            yield return null;
        }
    }
}
