/// <summary>
/// Kinds of 2D effects: moving an icon and pickup progress.
/// </summary>
public enum Effect2DType
{
    MoveIcon,
    PickupProgress,
}
