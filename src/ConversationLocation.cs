/*
 * Nine serializable horizontal positions, ordered from the left edge to the right edge.
 */
using System;

[Serializable]
public enum ConversationLocation
{
    EdgeLeft,
    FarLeft,
    Left,
    CenterLeft,
    Center,
    CenterRight,
    Right,
    FarRight,
    EdgeRight
}
