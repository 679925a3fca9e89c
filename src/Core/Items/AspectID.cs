/*
 * Lists the kinds of data an item can carry: slot and stack limits, damage, name and type, restore
 * amounts, player stat values and their caps, weapon and armour stats, and drop settings. No
 * member has an explicit value, so each one takes its position from 0 in declaration order.
 */
using System;

namespace Core.Items
{
    public enum AspectID
    {
        Slot,
        MaxStacks,
        MaxDamage,
        MinDamage,
        Name,
        Type,
        Durability,
        Craftable,
        UsedFor,
        iconName,
        HealthRestore,
        StaminaRestore,
        WaterRestore,
        FoodRestore,
        EnergyRestore,
        Actions,
        KeyAction,
        Description,
        DropPrefab,
        Category,
        /// <summary>
        /// The STAT_ and STAT_MAX_ groups cover the same five stats, but the MAX group lists them
        /// in reverse order, from Water back to Health.
        /// </summary>
        STAT_Health,
        STAT_Food,
        STAT_Stamina,
        STAT_Energy,
        STAT_Water,
        STAT_MAX_Water,
        STAT_MAX_Energy,
        STAT_MAX_Stamina,
        STAT_MAX_Food,
        STAT_MAX_Health,
        HookPower,
        LifeTime,
        WPNSTAT_Distance,
        WPNSTAT_Range,
        BulletPrefab,
        EffectGroup,
        STAT_Exp,
        STAT_Level,
        STAT_Used_Exp,
        WPNSTAT_StartProjectileSpeed,
        WPNSTAT_DamageRadius,
        WPN_ProjectileName,
        ARM_DefenceCount,
        ARM_TickerDecreaseFood,
        ARM_TickerDecreaseWater,
        ARM_TickerDecreaseEnergy,
        ARM_TickerDecreaseStamina,
        Bin,
        BinCount,
        EnergyValueK,
        DropOnDeath,
        /// <summary>
        /// Adding a member anywhere above this line renumbers every member after it. Any code that
        /// stores these as integers would then read different aspects.
        /// </summary>
        CHARGE_Restore,
    }
}
