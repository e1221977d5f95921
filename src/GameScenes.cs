/// <summary>
/// The scenes that ApplicationManager switches between.
/// </summary>
public enum GameScenes
{
    Menu,
    Game
}
