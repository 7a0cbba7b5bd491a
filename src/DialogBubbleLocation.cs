/// <summary>
/// Where a dialog bubble sits: system default, in front or behind.
/// </summary>
public enum DialogBubbleLocation
{
    SystemDefault,
    InFront,
    Behind
}
