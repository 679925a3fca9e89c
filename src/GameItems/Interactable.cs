/*
 * Declares placement point kinds, the contract for objects a player can use (icon, renderer,
 * interaction time, path, and use calls), and the icon kinds.
 */
using UnityEngine;
namespace GameItems
{
    /// <summary>
    /// The values don't follow declaration order: StairSpot is 5 but is listed after FloorPoint at
    /// 6. No member is 0, so a default value names no member.
    /// </summary>
    public enum CombinedPoints
    {
        FoundationPoint = 1,
        FoundationWall = 2,

        DoorSpot = 3,
        StepsSpot = 4,
        FloorPoint = 6,

        StairSpot = 5,
        RoofPoint = 7,
    }

    public interface IInteractable
    {
        GameObject icon { get; set; }
        Renderer render { get; }
        float interactTime { get; }
        string path { get; }
        bool canInteract { get; }
        void Use();
        void TutorialUse();
        void DespawnIcon();
        void SpawnIcon();
    }

    public enum IconPath
    {
        PickUpIcon,
        BoatIcon,
        FireIcon,
        SleepIcon
    }
}
