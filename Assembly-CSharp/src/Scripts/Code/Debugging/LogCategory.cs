/// <summary>
/// Categories that tag log messages, such as Startup when the library config download fails.
/// </summary>
public enum LogCategory
{
    None,
    Assert,
    Config,
    Game,
    GameInit,
    GameSave,
    GameServer,
    GroupGoals,
    Notification,
    Render,
    ServerMessaging,
    Startup,
    Trace
}
