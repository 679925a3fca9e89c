
/*
 * Defines the game events that can prompt help, the help messages that can be shown, and a
 * contract for units that report their message. The two enums share many names but are ordered
 * differently, so their numeric values don't line up and a cast between them picks the wrong
 * member.
 */
namespace HelperSystem
{
    /// <summary>
    /// There is no NONE member here, so the default value 0 is Crouch.
    /// </summary>
    public enum HelperEventType
    {
        /// <summary>
        /// Some names differ from the message enum, such as Crouch and Run here versus CrouchButton
        /// and RunButton there, so mapping by name can't cover every member.
        /// </summary>
        Crouch,
        Run,
        FishingTap,
        FishingSwipe,
        WorkbenchStonePicked,
        WorkbenchStonePlaced,
        WorkbenchSmithyPicked,
        WorkbenchSmithyPlaced,
        WorkbenchWoodPicked,
        WorkbenchWoodPlaced,
        WorkbenchEatPlaced,
        WallPicked,
        RoofPicked,
        BedPicked,
        BedPlaced,

        MapOpened,
        FastUsageOpened,

        OpenInventory,
        OpenStore,
        OpenBackpack,
        OpenCraft,

        StatsLowFood,
        StatsLowHealth,
        StatsLowWater,
        StatsLowWarm,

        InventoryOpenEat,
        InventoryOpenConstructions,
        InventoryOpenWeapons,
        InventoryOpenArmor,

        DetectWater,
        DetectResource,
        DetectAnimal,

        EqupBow,
        EquipFishingRod,
        EquipBucket,
        EquipMeleeWeapon,

        TutorialPhase1,
        TutorialPhase2,
        TutorialPhase3,
        TutorialPhase4,

        PlayerLevelUp,
        PlayerUnderwater,

        //additional helpers
        CraftItemSelected,
    }

    public enum HelperMessageType
    {
        /// <summary>
        /// NONE is 0, so an unset message value reads as NONE.
        /// </summary>
        NONE,
        TutorialPhase1,
        TutorialPhase2,
        TutorialPhase3,
        RunButton,
        CrouchButton,
        FishingTap,
        FishingSwipe,
        WorkbenchStonePlaced,
        WorkbenchSmithyPlaced,
        WorkbenchWoodPlaced,
        WorkbenchEatPlaced,
        BedPlaced,
        WorkbenchStonePicked,
        WorkbenchSmithyPicked,
        WorkbenchWoodPicked,
        WallPicked,
        RoofPicked,
        BedPicked,
        FastUsageOpened,
        MapOpened,
        OpenInventory,
        OpenStore,
        StatsLowHealth,
        StatsLowFood,
        StatsLowWater,
        StatsLowWarm,
        InventoryOpenEat,
        InventoryOpenConstructions,
        InventoryOpenWeapons,
        InventoryOpenArmor,
        DetectWater,
        DetectResource,
        DetectAnimal,
        EquipBow,
        EquipFishingRod,
        PlayerLevelUp,
        TutorialPhase4,

        //additional helpers
        OpenBackpack,
        OpenCraft,
        CraftItemSelected,
        EquipBucket,
        EquipMeleeWeapon,
        PlayerUnderwater,
        /// <summary>
        /// HasItemToEquip has no member of the same name in HelperEventType.
        /// </summary>
        HasItemToEquip,

    }

    /// <summary>
    /// Lets a unit report which help message it stands for.
    /// </summary>
    public interface IHelperUnit
    {
        HelperMessageType GetHelperMessageID();
    }
}
