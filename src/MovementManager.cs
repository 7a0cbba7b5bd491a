/*
 * Drives queued character movement events frame by frame. ExecuteEvent queues an event and sets
 * RunEvents. Each Update then calls ExecuteSingleMovement on a copy of the queue, which finds the
 * character by name, works out the destination once, and either turns, warps or steps the
 * character toward it. MoveTarget sets velocity and animation state on each frame until the
 * character is close enough. FinishEvent then applies the final facing, clears per-event state,
 * drops the event from the queue and calls its CompleteEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementManager : MonoBehaviour
{
    /// <summary>
    /// Holds the pending events; AddEvent builds the list lazily, so it stays null until something
    /// is queued.
    /// </summary>
    public List<MovementEvent> EventsToRun { get; set; }
    /// <summary>
    /// ExecuteEvent sets this flag and Update clears it once the queue is empty; FinishEvent
    /// removes events only while it is set.
    /// </summary>
    public bool RunEvents { get; set; }

    public void AddEvent(MovementEvent movementEvent)
    {
        if (EventsToRun == null)
            EventsToRun = new List<MovementEvent>();

        EventsToRun.Add(movementEvent);
    }

    private void DetermineMovements(MovementEvent movementEvent, Character targetCharacter)
    {
        // The result is used only by the two target directions; every other direction ignores it.
        var targetGameObject = GameObject.Find(movementEvent.TargetName);

        if (targetCharacter == null)
            throw new System.Exception("Could not find target to move, check the hierarchy for " + movementEvent.CharacterName);

        switch (movementEvent.Direction)
        {
            // Facing changes take effect at once and set Steps to 1.
            case MovementDirection.FaceLeft:
                {
                    targetCharacter.FacingDirection = FacingDirection.Left;
                    movementEvent.Steps = 1;
                }
                break;

            case MovementDirection.FaceRight:
                {
                    targetCharacter.FacingDirection = FacingDirection.Right;
                    movementEvent.Steps = 1;
                }
                break;

            case MovementDirection.FacePlayer:
                {
                    targetCharacter.SetFacingDirectionBasedOnPlayer();
                    movementEvent.Steps = 1;
                }
                break;

            case MovementDirection.FaceAwayFromPlayer:
                {
                    targetCharacter.SetFacingDirectionBasedOnPlayer(false);
                    movementEvent.Steps = 1;
                }
                break;

            case MovementDirection.MoveLeft:
                {
                    // Steps are world units on x: at x = 5 with Steps = 3, the destination is x =
                    // 2.
                    movementEvent.NewLocation = new Vector3(targetCharacter.transform.position.x - movementEvent.Steps, targetCharacter.transform.position.y, targetCharacter.transform.position.z);
                }
                break;

            case MovementDirection.MoveRight:
                {
                    movementEvent.NewLocation = new Vector3(targetCharacter.transform.position.x + movementEvent.Steps, targetCharacter.transform.position.y, targetCharacter.transform.position.z);
                }
                break;

            case MovementDirection.MoveToTarget:
            case MovementDirection.WarpToTarget:
                {
                    // Keeps the moving character's own z, so only x and y follow the target
                    // object.
                    movementEvent.NewLocation = new Vector3(targetGameObject.transform.position.x, targetGameObject.transform.position.y, targetCharacter.transform.position.z);
                    movementEvent.Steps = 1;
                }
                break;
        }
    }

    public void ExecuteEvent(MovementEvent movementEvent)
    {
        AddEvent(movementEvent);
        RunEvents = true;
    }

    private void ExecuteSingleMovement(MovementEvent movementEvent)
    {
        // Characters are found by GameObject name on every frame. A missing object, or one without
        // a Character, throws from inside Update and ends that frame's pass over the queue.
        var target = GameObject.Find(movementEvent.CharacterName);

        if (target != null)
        {
            var targetCharacter = target.GetComponent<Character>();

            if (targetCharacter != null)
            {
                targetCharacter.ExecutingMovementEvent = true;
                targetCharacter.WalkBackwards = movementEvent.WalkBackwards;

                // A zero NewLocation means the destination has not been worked out yet;
                // FinishEvent resets it to zero, so a reused event is recomputed.
                if (movementEvent.NewLocation == Vector3.zero)
                {
                    DetermineMovements(movementEvent, targetCharacter);
                }

                if (movementEvent.Direction == MovementDirection.MoveLeft ||
                    movementEvent.Direction == MovementDirection.MoveRight ||
                    movementEvent.Direction == MovementDirection.MoveToTarget)
                {
                    MoveTarget(movementEvent, targetCharacter);
                }
                else if (movementEvent.Direction == MovementDirection.FaceLeft ||
                    movementEvent.Direction == MovementDirection.FaceRight ||
                    movementEvent.Direction == MovementDirection.FaceAwayFromPlayer ||
                    movementEvent.Direction == MovementDirection.FacePlayer)
                {
                    if (targetCharacter is Player player)
                    {
                        // Only the player gets an explicit flip: -1 for FaceLeft and 1 for the
                        // other three facing choices.
                        player.CheckIfShouldFlip(movementEvent.Direction == MovementDirection.FaceLeft ? -1 : 1);
                    }
                    FinishEvent(movementEvent, targetCharacter);
                }
                else if (movementEvent.Direction == MovementDirection.WarpToTarget)
                {
                    // Warps finish in the same frame that they run.
                    targetCharacter.transform.position = movementEvent.NewLocation;
                    FinishEvent(movementEvent, targetCharacter);
                }
            }
            else
            {
                throw new System.Exception("Target: " + movementEvent.CharacterName + ", is not of type character");
            }
        }
        else
        {
            throw new System.Exception("Could not find target to move, check the hierarchy for " + movementEvent.CharacterName);
        }
    }

    private void FinishEvent(MovementEvent movementEvent, Character targetCharacter)
    {
        // NoChange keeps whatever facing the move left behind.
        if (movementEvent.FacingDirectionAfterMove != FacingDirection.NoChange)
            targetCharacter.FacingDirection = movementEvent.FacingDirectionAfterMove;

        targetCharacter.ExecutingMovementEvent = false;
        targetCharacter.WalkBackwards = false;
        movementEvent.NewLocation = Vector3.zero;

        // Events run through ExecuteEvent are removed here; the loop in Update goes on over its
        // copy of the list.
        if (RunEvents)
            EventsToRun.Remove(movementEvent);

        // Completion is signalled last, after the character and the queue are back at rest.
        movementEvent.CompleteEvent();
    }

    private void MoveTarget(MovementEvent movementEvent, Character targetCharacter)
    {
        // The arrival test is within 0.5 on x and within 1 on y. At x = 3.2 heading for 3.6, the
        // offset is -0.4, so the event finishes; from 2.9 the offset is -0.7, so the character
        // keeps moving right.
        var position = targetCharacter.transform.position - movementEvent.NewLocation;
        var xDifference = movementEvent.NewLocation.x - targetCharacter.transform.position.x;

        if ((position.x < 0.5f && position.x > -0.5f) && (position.y < 1 && position.y > -1))
        {
            targetCharacter.CurrentVelocity = Vector2.zero;

            // Arrived NPCs drop their move flag, and the player is put back into its idle state.
            if (targetCharacter is NPC npc && npc.ExecutingMoveEvent)
            {
                npc.ExecutingMoveEvent = false;
            }
            else if (targetCharacter is Player player)
            {
                player.PlayerStateMachine.ChangeState(player.IdleState);
            }

            FinishEvent(movementEvent, targetCharacter);
        }
        else
        {
            // The character faces left unless it is moving right, or moving to a target whose x is
            // greater than its own.
            int facingDirection = -1;

            if (movementEvent.Direction == MovementDirection.MoveRight || (movementEvent.Direction == MovementDirection.MoveToTarget && movementEvent.NewLocation.x > targetCharacter.transform.position.x))
                facingDirection = 1;

            targetCharacter.CheckIfShouldFlip(facingDirection);

            if (targetCharacter is Player player)
            {
                // Speeds below the player's running speed use the walk state and higher speeds use
                // the run state; the state only changes when it differs.
                if (movementEvent.Speed < player.RunningSpeed)
                {
                    if (player.PlayerStateMachine.CurrentState != player.WalkState)
                        player.PlayerStateMachine.ChangeState(player.WalkState);
                }
                else
                {
                    if (player.PlayerStateMachine.CurrentState != player.RunState)
                        player.PlayerStateMachine.ChangeState(player.RunState);
                }

                // The sign of the velocity comes from xDifference, so a destination to the left
                // gives -Speed.
                player.SetVelocityX((xDifference > 0 ? 1 : -1) * movementEvent.Speed);
            }
            else
            {
                targetCharacter.CurrentVelocity = new Vector3(((xDifference > 0 ? 1 : -1) * movementEvent.Speed), 0, 0);
            }

            // The Walking layer, or the NPC's custom layer, is switched on only once, when the NPC
            // starts moving.
            if (targetCharacter is NPC npc && npc.ExecutingMoveEvent == false)
            {
                npc.ExecutingMoveEvent = true;
                npc.ActivateLayer(string.IsNullOrEmpty(npc.CustomAnimationLayer) ? "Walking" : npc.CustomAnimationLayer);
            }
        }
    }

    public void Update()
    {
        if (RunEvents)
        {
            // Once the queue empties, RunEvents turns off and the loop then runs over an empty
            // copy.
            if (EventsToRun.Count == 0)
                RunEvents = false;

            // A copy is walked, so an event that finishes and leaves the list does not make the
            // loop skip the one after it.
            foreach (var movementEvent in EventsToRun.ToArray())
            {
                ExecuteSingleMovement(movementEvent);
            }
        }
    }
}
