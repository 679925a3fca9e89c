/*
 * Plays the item systems through a fresh game and checks the results in the inventory database,
 * the scene and the rendered UI state. NewGame boots and starts a new game, optionally continues
 * it into play, and then runs extra commands. Run feeds a newline-separated script to the host
 * line by line and returns all of the output. Tests search that output for rendered text such as
 * "text: Stick". Pickup and Move build command snippets, and LookAtFeet and Count set up and read
 * state. Several tests save and reload GameScene to check what survives, and the static creative
 * flag is reset in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameEvents;
using GameItems;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Items, inventory, chests, equipment, quick slots, eating, balance data; panels, tips, toasts and dialogs (J9-J15, J30, J31).
public class ItemsTests
{
    // A fresh game from the main menu's New Game, continued (the new game's cutscene hides the player), past the camera's intro and the
    // first session's sensitivity screen, in GameScene: a stick (5), an axe and a chest kit lie within reach.
    static List<string> NewGame(string then = "", bool play = true)
    {
        var exceptions = StartTests.Boot();
        // The commands in then run after either path, so callers can append pickups; with play
        // false nothing runs past New Game and its 100 frames.
        Run("frames 20\nclick LevelLoader.NewGame GameScene\nframes 100\n" + (play ? "click LevelLoader.LoadLevelUnstatic GameScene\nframes 500\nclick TutorialSystem.SetSensetivityFlag true\n" : "") + then);
        return exceptions;
    }

    static string Run(string commands)
    {
        var output = new StringWriter();
        // Blank lines are skipped so scripts built by concatenation may contain extra newlines;
        // all commands share one writer, so the returned text covers the whole script in order.
        foreach (string line in commands.Split('\n').Where(l => l.Trim().Length > 0)) GameHost.Execute(line, output);
        return output.ToString();
    }

    /// <summary>
    /// Use acts on what lies within reach, followed by 60 frames before the next command runs.
    /// </summary>
    const string Pickup = "click UserControl.Use\nframes 60\n";
    const string InvSlot = "InterfaceController/ChestPanel/invRoot/ChestSlot(Clone)", ChestSlot = "InterfaceController/ChestPanel/chestRoot/ChestSlot(Clone)";

    static string Move(string slot, int count)
    {
        // Selects the slot, sets the count slider to the amount and accepts, the three steps a
        // partial move takes; Move(InvSlot, 3) moves three of the first inventory slot's stack
        // into the chest.
        return "click " + slot + ":ChestSlot.Use\nclick InterfaceController/ChestPanel/countSlider:Slider.set_value " + count + "\nclick ChestController.sliderAcceptButton\n";
    }

    // The player steps away from the items lying around and looks at the ground before him, where an item he places goes.
    static void LookAtFeet()
    {
        Transform cam = Camera.main.transform, player = PlayerStats.instance.transform;
        player.position = new Vector3(0f, 11.5f, 4f);
        cam.parent.position = player.position + new Vector3(0f, 1.6f, 0f);   // the axis, that follows him
        // Looking at a point 1.5 ahead at foot height makes the placement point land on the ground
        // just in front of him.
        cam.LookAt(player.position + new Vector3(0f, 0f, 1.5f));
    }

    static int Count(int id) { return InventoryDB.inventoryDB.GetRecord(id).count; }

    [Fact]
    public void UsingAnItemInReachPutsItsDropInTheInventoryAndLogsIt()
    {
        var exceptions = NewGame();
        int drops = 0;
        // The handler is attached only around the pickup and removed after, so the static gotDrop
        // event keeps no reference to this test's counter.
        Action got = () => drops++;
        DB_Core.gotDrop += got;
        string state = Run(Pickup + "state");
        DB_Core.gotDrop -= got;

        // The stick lies as a stack of five, so one Use adds all five and raises gotDrop once.
        Assert.Equal(5, Count((int)AllItems.Stick));
        // The item log shows the picked-up item's name and count as rendered Text elements.
        Assert.Contains("text: Stick\n", state);
        Assert.Contains("text: 5\n", state);
        // GameObject.Find finds only active objects, so the picked-up stick no longer stands
        // active in the scene.
        Assert.Null(GameObject.Find("Stick"));
        Assert.Equal(1, drops);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ADropRollsEachItemsRateAndMergesTheSameItems()
    {
        NewGame();
        var source = new GameObject("Bush").AddComponent<DB_Core>();
        // Two id 14 entries at rate 1 and one id 10 entry at rate 0: the expected drop is 2 + 3 =
        // 5 of id 14 merged into one log slot, and none of id 10.
        source.items = new[] { new Item { id = 14, count = 2, rate = 1 }, new Item { id = 14, count = 3, rate = 1 }, new Item { id = 10, count = 1, rate = 0 } };

        source.GetDrop(Vector3.zero);

        Assert.Equal(5, Count(14));
        Assert.Equal(0, Count(10));
        Assert.Single(GameObject.Find("ItemsLogManager/root").GetComponentsInChildren<LoggingSlot>());
    }

    [Fact]
    public void TheInventoryAddsRemovesAndMergesCountsOfOneItem()
    {
        NewGame();
        DataService db = InventoryDB.inventoryDB;

        // 3 + 2 − 1 = 4, kept in a single record for id 14 whichever AddItem overload adds it.
        db.AddItem(14, 3);
        db.AddItem(new InventoryDB_Record { id = 14, count = 2 });
        db.RemoveItem(14, 1);

        Assert.Equal(4, Count(14));
        Assert.Single(db.GetTableData(), r => r.id == 14);
        // Adding a count of zero is refused with false.
        Assert.False(db.AddItem(14, 0));
    }

    [Fact]
    public void AFullInventoryRefusesANewItemWithATipButTakesMoreOfAHeldOne()
    {
        NewGame();
        DataService db = InventoryDB.inventoryDB;
        // Adds distinct ids from 1000 upward until the non-empty records reach inventoryCapacity;
        // records at count zero are not counted as taking a place.
        for (int id = 1000; db.GetTableData().Count(r => r.count != 0) < DataService.inventoryCapacity; id++) db.AddItem(id, 1);

        // A new kind is refused, but one more of id 1000, already held, merges into its record,
        // giving 2.
        Assert.False(db.AddItem(14, 1));
        // The Inventory full tip is rendered by the next frame.
        Assert.Contains("text: Inventory full", Run("frames 1\nstate"));
        Assert.True(db.AddItem(1000, 1));
        Assert.Equal(2, Count(1000));
    }

    [Fact]
    public void ACreativeGameStartsWithPlentyOfEveryItemAndNeverUsesThemUp()
    {
        // isCreative is static and must be set before the new game so the creative starting
        // inventory is built; finally resets it so later tests play a normal game.
        MySingleton.isCreative = true;
        try
        {
            NewGame("", false);
            // After removing five the count is still 900, so creative items are not used up.
            InventoryDB.inventoryDB.RemoveItem(14, 5);
            Assert.Equal(900, Count(14));
        }
        finally { MySingleton.isCreative = false; }
    }

    [Fact]
    public void ItemsMoveBetweenInventoryAndAPlacedChestAndStayInItAfterReload()
    {
        var exceptions = NewGame();
        InventoryDB.inventoryDB.AddItem((int)AllItems.Stall, 1);
        InventoryDB.inventoryDB.AddItem(14, 5);
        LookAtFeet();
        // Places item 68 at the point LookAtFeet aims at and opens the chest with Use. It moves 3
        // sticks in, takes a snapshot, moves 1 back and uses again to close the chest. That leaves
        // 5 − 3 + 1 = 3 sticks in the inventory and 2 in the chest.
        string state = Run("click PlacingItemSystem.Place 68\nframes 5\nclick PlacingItemSystem.AcceptPlaceItem\nframes 5\n" + Pickup
            + Move(InvSlot, 3) + "state\n" + Move(ChestSlot, 1) + Pickup);
        int chestId = UnityEngine.Object.FindObjectOfType<DB_Chest>().chestId;

        // At the snapshot, after the first move of three, the first inventory slot shows 2 and the
        // chest's slot 3.
        Assert.Contains(InvSlot + "/countText [CanvasRenderer, Text]\n    text: 2", state);
        Assert.Contains(ChestSlot + "/countText [CanvasRenderer, Text]\n    text: 3", state);
        Assert.Equal(3, Count(14));
        // The placed chest has its own ChestInfo record under its chestId, and after reload the
        // chest keeps that same id.
        Assert.Contains(InventoryDB.inventoryDB.GetTable<ChestInfo_Record>(), r => r.id == chestId);
        Assert.False(UnityEngine.Object.FindObjectOfType<DB_Chest>().isOpen);
        EventManager.Instance.OnItemMoved(EngineHost.Objects.First(g => g.GetComponent<ChestSlot>() != null));   // a slot's move with the chest closed does nothing

        // Saves to slot 0, then reloads GameScene; the chest and its two sticks must come back.
        Run("click SaveController.SaveAll 0\nclick LevelLoader.LoadLevelUnstatic GameScene\nframes 150");
        var chest = UnityEngine.Object.FindObjectOfType<DB_Chest>();
        Assert.Equal(chestId, chest.chestId);
        Assert.Equal(2, InventoryDB.inventoryDB.GetRecordChest(14, chestId).count);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AFullChestTakesNoFurtherKindOfItem()
    {
        NewGame();
        // The chest kit and five other kinds, one of each; each move takes the first inventory
        // slot, which is the next kind once the one before has left.
        foreach (int id in new[] { 68, 14, 15, 17, 21, 43 }) InventoryDB.inventoryDB.AddItem(id, 1);
        LookAtFeet();
        string state = Run("click PlacingItemSystem.Place 68\nframes 5\nclick PlacingItemSystem.AcceptPlaceItem\nframes 5\n" + Pickup
            + string.Concat(Enumerable.Repeat(Move(InvSlot, 1), 5)) + "frames 1\nstate");   // each slot moved leaves; the next is first

        // Four kinds fit; the fifth move, of item 43, is refused with a Chest is Full tip and
        // leaves it in the inventory.
        Assert.Equal(4, UnityEngine.Object.FindObjectOfType<DB_Chest>().itemsListChest.Count);
        Assert.Equal(1, Count(43));
        Assert.Contains("text: Chest is Full", state);
    }

    [Fact]
    public void OneItemKeptInTwoChestsHasACountInEach()
    {
        NewGame();
        // Counts are kept per chest: chest 101 gets 3 − 1 = 2 and chest 102 gets 2, so the
        // negative count only touches 101.
        InventoryDB.inventoryDB.AddItemToChest(14, 3, 101);
        InventoryDB.inventoryDB.AddItemToChest(14, 2, 102);
        InventoryDB.inventoryDB.AddItemToChest(14, -1, 101);

        Assert.Equal(2, InventoryDB.inventoryDB.GetRecordChest(14, 101).count);
        Assert.Equal(2, InventoryDB.inventoryDB.GetRecordChest(14, 102).count);
    }

    [Fact]
    public void AnEquippedWeaponIsHeldUnequipsBackAndBreaksWhenWornOut()
    {
        // The second pickup brings the axe, item 1, into the inventory for the equip below.
        var exceptions = NewGame(Pickup + Pickup);
        EventManager.Instance.OnEquip(1);   // the item menu's Equip
        const string hand = "PlayerRig(Clone)/Player/Spine/Shoulder/Arm/rightHand/MakeshiftStoneAxe(Clone)";

        // Equipping moves the axe from the inventory into the right hand's prefab and sets the
        // melee weapon type.
        Assert.NotNull(GameObject.Find(hand));
        Assert.Equal(WeaponType.Melee, PlayerAttack.instance.weaponType);
        Assert.Equal(0, Count(1));
        // Clicking the equip slot unequips the axe back into the inventory.
        Run("click Interface_Equip/WeaponSlot:EquipSlot.SetActive");
        Assert.Null(GameObject.Find(hand));
        Assert.Equal(1, Count(1));

        EventManager.Instance.OnEquip(1);
        // Durability starts at 100, as the balance row below shows, so wearing 40 leaves 60 and
        // the attack button's bar shows 60 / 100 = 0.6.
        EquipSystem.Instance.DisDurability(40);
        Assert.Equal(60, InventoryDB.inventoryDB.GetRecord(1).durability);
        Assert.Equal(0.6f, GameObject.Find("Interface_AttackButton/_durability").GetComponent<Image>().fillAmount, 3);   // the attack button's bar
        // The remaining 60 wears the axe out: after a frame it is gone from the hand, the
        // equipment and the inventory.
        EquipSystem.Instance.DisDurability(60);
        Run("frames 1");
        Assert.Null(GameObject.Find(hand));
        Assert.Equal(WeaponType.Null, PlayerAttack.instance.weaponType);
        Assert.Empty(EquipSystem.Instance.equipedItems);
        Assert.Equal(0, Count(1));
        InventoryDB.inventoryDB.AddItem((int)AllItems.MakeshiftStonePickaxe, 1);
        EventManager.Instance.OnEquip((int)AllItems.MakeshiftStonePickaxe);   // no prefab to hold: not equipped
        Assert.Empty(EquipSystem.Instance.equipedItems);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AQuickSlotFollowsTheInventoryAndComesBackWithTheSave()
    {
        var exceptions = NewGame(Pickup);
        // Slots are looked up by hierarchy path; both the player canvas's bar slots and the slots
        // under FSManager are checked.
        Func<string, BaseSlot> slot = path => GameObject.Find(path).GetComponent<BaseSlot>();
        EventManager.Instance.AddFastSlot(14, 5);
        // Adding the same item twice fills only one slot; the second slot stays empty.
        EventManager.Instance.AddFastSlot(14, 5);

        Assert.Equal("5", slot("InterfaceController/PlayerCanvas/BarSlot1").countText.text);
        Assert.True(slot("FSManager/FastSlot2").isEmpty);
        // Using up all five makes the buttons of both the bar slot and the FSManager slot
        // non-interactable.
        InventoryDB.inventoryDB.RemoveItem(14, 5);
        Assert.False(slot("InterfaceController/PlayerCanvas/BarSlot1").GetComponent<Button>().interactable);
        Assert.False(slot("FSManager/FastSlot1").GetComponent<Button>().interactable);

        InventoryDB.inventoryDB.AddItem(14, 2);
        // After saving and reloading, the bar slot still holds id 14 and shows the inventory's new
        // count of 2.
        Run("click SaveController.SaveAll 0\nclick LevelLoader.LoadLevelUnstatic GameScene\nframes 150\nclick TutorialSystem.SetSensetivityFlag true");
        Assert.Equal(14, slot("InterfaceController/PlayerCanvas/BarSlot1").items[0].id);
        Assert.Equal("2", slot("InterfaceController/PlayerCanvas/BarSlot1").countText.text);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void EatingFromTheQuickSlotMenuRaisesFoodAndUsesUpTheItem()
    {
        NewGame();
        InventoryDB.inventoryDB.AddItem((int)AllItems.Apple, 2);
        // Eating is expected to raise food by 70 to 80 and use up one of the two apples.
        float food = PlayerStats.instance.Eat.CurrentValue;

        // the inventory tab's slot of the apple, its menu's quick bar button, then the quick slot's menu
        InterfaceController.Instance.InventroyTab.SetActive(true);
        // The inventory tab has to be active for its slot to be found by path; that slot's menu
        // offers the quick bar button, which puts the apple in BarSlot1.
        string menu = Run("click InterfaceController/InventroyTab/slotsRoot/InventorySlot(Clone):InventorySlot.SetActive\nstate\nclick ContextMenu.AddFastSlot");
        InterfaceController.Instance.InventroyTab.SetActive(false);
        // From the quick slot, the context menu offers Eat for food and no Equip button.
        string state = Run("click InterfaceController/PlayerCanvas/BarSlot1:FastUsageSlot.SetActive\nstate\nclick ContextMenu.Eat");

        Assert.Contains("ContextMenu/panel/fastSlotButton", menu);
        Assert.Contains("ContextMenu/panel/eatButton", state);
        Assert.DoesNotContain("ContextMenu/panel/equipButton", state);
        Assert.InRange(PlayerStats.instance.Eat.CurrentValue, food + 70, food + 80);
        Assert.Equal(1, Count((int)AllItems.Apple));
    }

    [Fact]
    public void BalanceLookupsReadTheShippedDataAndRefuseUnknownItems()
    {
        NewGame();
        ItemData axe = BalanceManager.GetItemData(AllItems.MakeshiftStoneAxe);
        // ToDB turns the item data into database rows; the first row carries durability 100 and
        // the same attack range.
        ItemDataDB row = axe.ToDB()[0];

        Assert.True(axe.CompareItemType(ItemTypes.Weapon));
        Assert.Equal(WeaponType.Melee, axe.attackType);
        Assert.Equal(new[] { 100f, axe.attackRange }, new[] { row.durability, row.attackRange });
        Assert.Contains(BalanceManager.ShopBalance, r => r.Type == "Shop" && r.HP > 0 && r.files.Count > 0);
        // The Tree resource's files convert to items, and the first of them is a Log.
        Assert.Equal((int)AllItems.Log, BalanceManager.ToItems(BalanceManager.GetItemRes("Tree").files)[0].id);

        // Unknown lookups: an id gives null and a name gives 0. A resource throws exactly
        // System.Exception, since Assert.Throws does not accept subclasses. FloorPoint maps to −9.
        Assert.Null(BalanceManager.GetItemData(999));
        Assert.Equal(0, DB_Core.NameToId("Nothing"));
        Assert.Throws<Exception>(() => BalanceManager.GetItemRes("Nothing"));
        Assert.Equal(-9, DB_Core.ItemToId(AllItems.FloorPoint));
    }

    [Fact]
    public void PanelsShowOneAtATimeAsTheirCallersAskAndTellWhichIsShown()
    {
        var exceptions = NewGame();
        InterfaceController ui = InterfaceController.Instance;
        var shown = new List<string>();
        // Records every panel shown, with none for a null panel, to check the order of
        // notifications.
        ui.onSetActiveInterfacePanel += go => shown.Add(go == null ? "none" : go.name);
        // Uses activeInHierarchy, so a panel counts only when it and all its parents are active.
        Func<string, bool> active = name => EngineHost.Objects.Any(g => g.name == name && g.activeInHierarchy);

        // The enum, int and GameObject overloads of SetActivePanel are all used; showing one panel
        // hides the others.
        ui.SetActivePanel(panelMenuType.craft);
        ui.SetActiveTab(panelCraftType.craftItems);
        Assert.True(active("CraftItemsTab") && !active("PlayerCanvas"));
        ui.SetActivePanel(1);
        Assert.True(active("PlayerCanvas") && !active("CraftPanel"));
        // A null panel hides every panel, PlayerCanvas included.
        ui.SetActivePanel((GameObject)null);
        Assert.False(active("PlayerCanvas"));
        ui.SetActivePanel(ui.InventroyTab);   // the near cameras go off; the player's control still finds the main camera
        Run("frames 2");
        // The event fires once per call, tabs included, in call order.
        Assert.Equal(new[] { "CraftPanel", "CraftItemsTab", "PlayerCanvas", "none", "InventroyTab" }, shown);
        Assert.Empty(exceptions);

        // Opens the description with the item's name; Stick has no description, so after
        // CloseDescription the panel stays closed.
        ItemDescription.SetDescriptionm((int)AllItems.BadWater);
        Assert.Contains("ItemDescription/panel/name [CanvasRenderer, Text]\n    text: BadWater", Run("state"));
        ItemDescription.Instance.CloseDescription();
        ItemDescription.SetDescriptionm((int)AllItems.Stick);   // no description: stays closed
        Assert.Null(GameObject.Find("ItemDescription/panel"));
    }

    [Fact]
    public void ATipAndToastsShowForTheirTimeAndASecondToastReplacesTheFirst()
    {
        var exceptions = NewGame();
        // A second toast 50 frames after the first replaces it. 75 frames later only its text
        // shows, and after 50 more no toast text remains.
        Core.UI.TipsController.Instance.SetTip("Saved", Core.UI.TipType.Toast);
        Run("frames 50");
        Core.UI.TipsController.Instance.SetTip("Saved again", Core.UI.TipType.Toast);
        Assert.Contains("text: Saved again", Run("frames 75\nstate"));
        Assert.DoesNotContain("Saved", Run("frames 50\nstate"));

        // A simple tip is still shown after 140 frames and gone by 220.
        Core.UI.TipsController.Instance.SetTip("Hello", Core.UI.TipType.Simple);
        Assert.Contains("text: Hello", Run("frames 140\nstate"));
        Assert.DoesNotContain("text: Hello", Run("frames 80\nstate"));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AnErrorDialogShowsItsTypesTextAndRunsItsActionOrCancel()
    {
        NewGame();
        // The NotEnoughtMoney type shows its message and a StoreButton; CloseButton hides the
        // panel.
        string state = Run("click ErrorDialog.SetError NotEnoughtMoney\nstate");
        Assert.Contains("text: Not enough money!", state);
        Assert.Contains("ErrorDialog/panel/StoreButton", state);
        Run("press ErrorDialog/panel/CloseButton");
        Assert.DoesNotContain("ErrorDialog/panel", Run("state"));

        bool acted = false, cancelled = false;
        // With CantSleep and both callbacks given, ActionButton runs the action and CloseButton
        // the cancel; this type shows no store button.
        ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.CantSleep, () => acted = true, () => cancelled = true);
        Assert.DoesNotContain("StoreButton", Run("state"));
        Run("press ErrorDialog/panel/ActionButton\npress ErrorDialog/panel/CloseButton");
        Assert.True(acted && cancelled);
    }

    // Asks for the dialog twice a frame, as a caller waiting for it does.
    class DialogWaiter : MonoBehaviour
    {
        /// <summary>
        /// One entry per frame, true only when both lookups in that frame find the dialog.
        /// </summary>
        public readonly List<bool> found = new List<bool>();
        /// <summary>
        /// The entry is true only if the first of the two reads already found the dialog, so a
        /// frame in which the reading itself starts the load records false.
        /// </summary>
        void Update() { bool first = ErrorDialog.Instance != null; found.Add(ErrorDialog.Instance != null && first); }
    }

    [Fact]
    public void WithNoDialogInTheSceneTheErrorSceneLoadsOnceAndTheDialogIsThereNextFrame()
    {
        StartTests.Boot();
        var waiter = new GameObject("waiter").AddComponent<DialogWaiter>();
        EngineHost.Frames(3);

        // False on the first frame while the error scene loads, then true; only one ErrorDialog
        // exists, so the repeated reads loaded the scene once.
        Assert.Equal(new[] { false, true, true }, waiter.found);
        Assert.Single(EngineHost.Objects, g => g.GetComponent<ErrorDialog>() != null);
    }
}
