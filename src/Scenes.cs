/// <summary>
/// Scene names kept as string constants; the values are case-sensitive as written.
/// </summary>
public static class Scenes
{
    public const string BANNER_SCENE = "Banner";
    public const string BUILD_MENU = "BuildMenu";
    public const string MAIN_MENU = "MainMenu";
    public const string LOADING_SCENE = "loadingScene";
    public const string GAME_SCENE = "GameScene";
}
