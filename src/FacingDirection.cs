/*
 * Serializable facing values; MovementManager skips setting a facing when it is given NoChange.
 */
using System;

[Serializable]
public enum FacingDirection
{
    Right = 1,
    Left = 2,
    FacePlayer = 4,
    FaceAwayFromPlayer = 5,
    NoChange = 9
}
