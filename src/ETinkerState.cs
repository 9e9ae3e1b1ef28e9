/// <summary>
/// The Tinker's possible states; None, value zero, is the default.
/// </summary>
public enum ETinkerState
{
    None,
    Idle,
    Patrolling,
    Hunting
}
