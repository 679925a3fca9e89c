/// <summary>
/// Humanoid body regions, numbered from zero in declared order.
/// </summary>
public enum HumanoidParts
{
    Head,
    Chest,
    RightHand,
    LeftHand,
    RightLeg,
    LeftLeg,
}
