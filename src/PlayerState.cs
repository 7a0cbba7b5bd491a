/*
 * Base behaviour for one player state driven by a state machine. Entering records the state's name
 * on the player and sets the animator bool of that name, and exiting clears it. Each logic tick
 * copies input and ground and slope checks into protected fields for subclasses. It also shows or
 * clears an interaction emote and fires any nearby idle interactable. Both Enter and every physics
 * tick call the overridable CheckState.
 */
using UnityEngine;

public class PlayerState
{
    public string AnimationName;
    public bool OnDenyMovementForceIdleState = true;
    protected bool isAnimationFinished;
    protected bool isExitingState;
    protected bool isGrounded;
    protected bool isOnSlope;
    protected Player player;
    protected PlayerStateMachine playerStateMachine;
    protected float startTime;
    protected int xInput;
    protected int yInput;
    protected bool interactInput;
    protected bool isRunning;
    protected bool jumpInput;

    public PlayerState(Player player, PlayerStateMachine playerStateMachine, string animationName)
    {
        this.player = player;
        this.playerStateMachine = playerStateMachine;
        AnimationName = animationName;
    }

    /// <summary>
    /// Enter resets this flag, so each entry waits for a new finish event.
    /// </summary>
    public virtual void AnimationFinishTrigger()
    {

        isAnimationFinished = true;
    }

    public virtual void AnimationFireProjectileTrigger() { }

    public virtual void AnimationInteractionTrigger() { }

    public virtual void AnimationTrigger() { }

    public virtual void CheckState() { }

    public virtual void Enter()
    {
        player.CurrentState = AnimationName;
        // CheckState runs at entry so a subclass's checks are current before the first
        // LogicUpdate.
        CheckState();
        player.Animator.SetBool(AnimationName, true);
        // Subclasses can compare Time.time against this to measure time spent in the state.
        startTime = Time.time;

        isAnimationFinished = false;
        isExitingState = false;
    }

    public virtual void Exit()
    {
        player.Animator.SetBool(AnimationName, false);
        isExitingState = true;
    }

    public virtual void LogicUpdate()
    {
        xInput = player.PlayerInputHandler.NormalizedInputX;
        yInput = player.PlayerInputHandler.NormalizedInputY;
        interactInput = player.PlayerInputHandler.InteractPressed;
        isRunning = player.PlayerInputHandler.RunPressed;
        jumpInput = player.PlayerInputHandler.JumpPressed;

        isGrounded = player.CheckIfGrounded();
        isOnSlope = player.CheckIfOnSlope();

        Interactable interactable = player.CheckForInteractable();

        // The emote stays only while an interactable is found, not executing, and the player can
        // move; otherwise it is removed every tick.
        if (interactable != null && !interactable.IsExecuting && player.CanMove)
        {
            player.AddEmote(interactable);

            if ((interactInput || yInput != 0) && interactable != null && !interactable.IsExecuting)
            {
                // Interact press wins over vertical input: yInput 1 with no press fires Up, and -1
                // fires Down.
                if (interactInput)
                {
                    // Clearing the flag consumes the press, so the next tick does not interact
                    // again.
                    player.PlayerInputHandler.InteractPressed = false;
                    interactable.Interact(ExecutionTrigger.Interaction);
                }
                else if (yInput > 0)
                {
                    interactable.Interact(ExecutionTrigger.Up);
                }
                else if (yInput < 0)
                {
                    interactable.Interact(ExecutionTrigger.Down);
                }
            }
        }
        else
        {
            player.RemoveEmotes();
        }
    }

    public virtual void PhysicsUpdate()
    {
        CheckState();
    }
}
