/// <summary>
/// Destinations for icon movement, with Bag as the only member.
/// </summary>
public enum MoveIconDestination
{
    Bag,
}
