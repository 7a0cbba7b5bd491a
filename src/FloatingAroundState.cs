/// <summary>
/// Three states for floating movement: stationary, floating or returning.
/// </summary>
public enum FloatingAroundState
{
    Stationary,
    Floating,
    Returning
}
