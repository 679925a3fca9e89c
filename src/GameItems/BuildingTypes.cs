/*
 * Building piece kinds, with Trigger at -1 and the others numbered 0 to 6.
 */
namespace GameItems
{
    public enum BuildingTypes
    {
        Trigger = -1,
        Foundation = 0,
        Floor = 1,
        Wall = 2,
        Stair = 3,
        Lagger = 4,
        Roof = 5,
        Water = 6,
    }
}
