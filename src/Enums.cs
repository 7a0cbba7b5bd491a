/*
 * Declares two delegate signatures and enumerations for player state, event sequencing, NPC
 * movement, scene transitions, sound, doors and variable arithmetic; the types hold no logic, so
 * their meaning lies in the code that switches on them.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Handlers receive the state being left and the state being entered.
/// </summary>
public delegate void StateChange(PlayerState oldState, PlayerState newState);

/// <summary>
/// Takes the current event and returns another BaseEvent.
/// </summary>
public delegate BaseEvent PeekNextEvent(BaseEvent currentEvent);

public enum ModifyObjectAlphaEventType
{
    FadeTileMapIn,
    FadeTileMapOut,
}

/// <summary>
/// Serialized enums are stored by integer value, so inserting or reordering members changes what
/// saved data refers to; add new members at the end.
/// </summary>
[System.Serializable]
public enum MovementDirection
{
    FaceLeft,
    FaceRight,
    FacePlayer,
    FaceAwayFromPlayer,
    MoveLeft,
    MoveRight,
    MoveToTarget,
    WarpToTarget,
}

public enum NPCMovementType
{
    Fixed, FixedAnimate, Approach, Random, Boundary
}

[System.Serializable]
public enum ObjectChangeEventType
{
    Disable,
    Enable,
    DisableObjectOnly,
    EnableObjectOnly,
}

public enum ParallaxChangeEventType
{
    Disable,
    Enable,
    Remove,
    Set,
}

[System.Serializable]
public enum PlayTimeComparisonOperation
{
    After,
    Before,
    Range,
}


public enum PlayerWearingArmorState
{
    /// <summary>
    /// NoChange is value zero, so an unassigned field defaults to it.
    /// </summary>
    NoChange, Off, On
}

public enum RunAwayState
{
    NotRunningAway,
    RunningAway,
    Returning,
    ReturnInterrupted
}

public enum SampleAction
{
    none, bark, stand, sit
}

public enum ScreenTransitionType
{
    Fade, FadeQuick, Wipe, Radial, RadialMask, Slide, None
}

public enum SideDoorDirection { Left, Right }

public enum SideDoorTriggerAction { Enter, Exit }

public enum SideDoorTriggerLocation { InsideRoom, OutsideRoom }

public enum SoundEventType
{
    PlayBGMusic,
    StopBGMusic,
    PlaySFX,
    ChangeBGVolume,
    ChangeSFXVolume,
    PlayAmbientMusic,
    StopAmbientMusic,
}

[System.Serializable]
public enum SpeakerBubbleType { Speech, Thought, Whisper, Shout }

public enum SwitchToPlayerState
{
    /// <summary>
    /// NoChange is also zero here and is the default.
    /// </summary>
    NoChange, Idle, Kneel
}

public enum TimelineAction
{
    Start, Stop
}

[System.Serializable]
public enum VariableComparisonOperation
{
    Equals, GreaterThan, GreaterThanEqualTo, LessThan, LessThanEqualTo, NotEquals
}

[System.Serializable]
public enum VariableOperation
{
    Add,
    Subtract,
    Multiply,
    Divide,
    Set,
    Clear,
}
