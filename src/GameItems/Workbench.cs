/*
 * Crafting stations, with Null as value 0 ahead of the five named stations.
 */
namespace GameItems
{
    public enum Workbench
    {
        Null,
        WorkTable,
        CookingFire,
        StoneCutter,
        Smithy,
        OmniPurpose
    }
}
