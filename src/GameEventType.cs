/// <summary>
/// Event kinds; None comes first, so a default value means no event.
/// </summary>
public enum GameEventType
{
    None,
    PLAYER_ADDED,
    HEALTH_ADDED,
    HEALTH_REMOVED,
}
