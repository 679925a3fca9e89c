/// <summary>
/// Arguments for a 2D effect, identified only by a name.
/// </summary>
public interface IEffect2DArgs
{
    string Name { get; }
}
