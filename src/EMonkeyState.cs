/// <summary>
/// The monkey's possible states; None, value zero, is the default.
/// </summary>
public enum EMonkeyState
{
    None,
    Idle,
    Patrolling,
    Alarmed
}
