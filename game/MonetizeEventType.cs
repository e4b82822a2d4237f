/// <summary>
/// Moments in the game for which a monetize event is raised or cached.
/// </summary>
public enum MonetizeEventType
{
    StartingUp,
    LoadingMenu,
    GameOver,
    CharReselect,
    ExitStore
}
