/*
 * Item classification enums: equip hand, item type, weapon type, equip slot, damage type and
 * resource source.
 */
namespace GameItems
{
    public enum EquipHand
    {
        Right,
        Left
    }

    public enum ItemTypes
    {
        None,
        Craft,
        Armour,
        Weapon,
        Consumable,
        Constructions,
        ThrowAble,
    }

    public enum WeaponType{
        Null,
        Melee,
        Bow,
        Fishing,
        Spear,
        Torch,
        Bucket,
        BuildMenuOpener
    }

    public enum EquipReference
    {
        Weapon,
        Head,
        Hands,
        Shoes,
        Chest,
        Legs
    }

    public enum DamageType
    {
        /// <summary>
        /// Construction is 4, then SpawnSpot and NotAction are set to 7 and 8, so 5 and 6 have no
        /// name.
        /// </summary>
        Null,

        Animal,
        Tree,
        Rock,
        Construction,

        SpawnSpot = 7,
        NotAction = 8,
    }

    public enum SourceType
    {
        /// <summary>
        /// Tree, Rock and Animal share names with DamageType but not values; for example, Tree is 0
        /// here and 2 there.
        /// </summary>
        Tree = 0,
        Bush = 1,
        Rock = 2,
        Animal = 3,
        Player = 4,
    }

}
