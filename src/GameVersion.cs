/// <summary>
/// Build variants the game distinguishes, numbered from zero in declared order.
/// </summary>
public enum GameVersion
{
    Andriod,
    AndroidPro,
    IOS,
    Chinese,
}
