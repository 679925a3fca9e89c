/*
 * Numbers every item, with negative values for building placement points, 0 for Plant, and
 * positive IDs for tools, food, materials, clothing, building pieces, workbenches and the boat.
 * Every member except Last has an explicit value, so members can be moved in the source without
 * changing their numbers.
 */
namespace GameItems
{
    public enum AllItems
    {
        /// <summary>
        /// Placement points run from -9 to -1, but no member is -3, so casting -3 gives an unnamed
        /// value.
        /// </summary>
        FloorPoint = -9,
        PaddockPoint = -8,
        StallPoint = -7,
        StairSpot = -6,
        StepsSpot = -5,
        DoorSpot = -4,
        FoundationWall = -2,
        FoundationPoint = -1,

		Plant = 0,

        //weapons

        MakeshiftStoneAxe = 1,
        MakeshiftWoodenBow = 2,

        MakeshiftStonePickaxe = 3,

        MakeshiftStoneSpear = 4,

        //other

        Torch = 5,
        /// <summary>
        /// Underscore-named members such as _6, and the _OLD members, still hold their numbers, so
        /// those values stay taken.
        /// </summary>
        _6 = 6,
        Meat = 7,
		RoastedMeat = 8,
		Banana = 9,
		Apple = 10,
		Fish = 11,
		_12 = 12,
        WhiteFlower_OLD= 13,
        Stick = 14,
        Rope = 15,
        Hook = 16,
        Log = 17,
        Leather = 18,
        Feather = 19,
        Wool = 20,
        Stone = 21,
        MakeshiftWoodenArrows = 22,
        _23 = 23,
        BadWater = 24,
        FreshWater = 25,
        Salt = 26,
        Claw = 27,
        Bucket = 28,
        SmallSteps_OLD=29,
        Carpet = 30,
        Tent = 31,
        Campfire = 32,
        _33= 33,
        Bed = 34,
        Coconut = 35,
        Mushroom = 36,

        WoodenFoundation = 37,
        WoodenFloor =38,
        WoodenWindow=39,
        WoodenWall = 40,

        WoodenDoorway = 41,
        WoodenMonopitchRoof=42,
        WoodPlank=43,

        Hood=44,
        Armor=45,
        Gloves=46,
        Pants=47,
        Boots=48,

        _49=49,
        Sugar=50,
        ProcessedStick = 51,

        LeatherGloves = 52,
        LeatherPants = 53,
        Threads = 54,
        Cloth = 55,

        _56=56,
        LeatherHelmet=57,
        LeatherHood=58,
        LeatherJacket=59,


        WoodenDoor = 60,
        WoodenStairs = 61,
        StairFloor_OLD = 62,

        _63=63,
        FriedFish = 64,
        DriedFish = 65,

        _66 = 66,
        _67 = 67,

        Stall = 68,
        Paddock= 69,

        MakeshiftWoodenMace = 70,
        MakeshiftBoneMace = 71,
        MakeshiftStoneMachete = 72,
        MakeshiftMallet = 73,
        MakeshiftStoneKnife = 74,

        WoodenDoublepitchRoof=75,
        TeleportCube = 76,

        Cane = 77,
        CaneDoorway=78,

        RagDoor=79,
        Leaves=80,
        BungalowRoof=81,
        CaneWindow=82,
        RobinsonTent=83,
        CaneFloor =84,
        CaneWall=85,
        CaneFishingRod=86,
        Bone=87,

        StoneBlock=88,
        StonePlate=89,
        StoneDoorway=90,
        StoneStairs=91,
        StoneWindow=92,
        StoneFloor=93,
        StoneWall=94,
        StoneFoundation=95,

        /// <summary>
        /// These share names with the Workbench enum but not values: WorkTable is 96 here and 1
        /// there, and OmniPurpose is 120 here and 5 there. Converting between the two enums must
        /// therefore go by name, not by cast.
        /// </summary>
        WorkTable=96,
        CookingFire=97,
        StoneCutter=98,
        Smithy=99,


    MakeshiftBoneKnife = 100,
    MakeshiftBoneAxe = 101,
    MakeshiftBonePickaxe = 102,
    MakeshiftBoneMachete = 103,
    MakeshiftBoneHammer = 104,

    CleanBone = 105,

    MakeshiftBoneSpear = 106,
    MakeshiftBoneBow = 107,
    MakeshiftBoneArrows = 108,

        Fur=109,
        Fiber=110,
        Clay=111,
        Hide=112,
        Sand=113,

        RoofTile=114,
        SandBlock=115,
        Glass=116,
        PlaitedRope=117,
        SurfacedPlank=118,
        EmbroidedCloth=119,

        OmniPurpose=120,

        Lard=121,


        TiledMonopitchRoof=122,
        TiledDoublepitchRoof=123,

        Boat=124,
        /// <summary>
        /// Last follows Boat = 124 implicitly, so it is 125, one past the highest item; adding an
        /// item after Boat moves it.
        /// </summary>
        Last,
    }
}
