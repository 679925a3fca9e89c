/// <summary>
/// Unity layer indices as constants; Unity layers range from 0 to 31.
/// </summary>
public static class Layers
{
	public const int SILENCE_LAYER = 13;
	public const int TERRAIN = 10;
	public const int NEARPLANE = 12;
}
