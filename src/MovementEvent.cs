/*
 * Describes a character move (target, direction, steps, speed and facing afterwards) and hands
 * itself to the scene's MovementManager. ProcessEvent does not call CompleteEvent itself.
 */
using System;
using UnityEngine;

public class MovementEvent : BaseEvent
{
    [SerializeField]
    public string CharacterName;

    public MovementDirection Direction;
    public FacingDirection FacingDirectionAfterMove = FacingDirection.NoChange;

    /// <summary>
    /// Marked NonSerialized, so this value is not saved with the event and starts at zero.
    /// </summary>
    [NonSerialized]
    public Vector3 NewLocation = Vector3.zero;

    [SerializeField]
    public float Speed = 2f;

    [SerializeField]
    public float Steps = 1f;

    [SerializeField]
    public string TargetName;

    public bool WalkBackwards = false;

    public override string EventType => "Movement";

    public override void ProcessEvent()
    {
        FindObjectOfType<MovementManager>().ExecuteEvent(this);
    }
}
