/// <summary>
/// Player state for ladders, entered with animator key "climb". It clears
/// OnDenyMovementForceIdleState, so Player.DenyMovement does not force this state back to idle.
/// Enter blocks jumping and sets gravity to 0, and Exit sets it to 5 whatever it was before. Each
/// logic update moves at ClimbingSpeed times the x and y input. It switches to IdleState when the
/// player is grounded with no vertical input or is off the ladder. The animation pauses while the
/// vertical input is 0, and the player is frozen with a paused animation while CanMove is false.
/// </summary>
public class ClimbingLadderState : AbilityState
{
    public ClimbingLadderState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "climb")
    {
        OnDenyMovementForceIdleState = false;
    }

    public override void AnimationFinishTrigger()
    {
        base.AnimationFinishTrigger();
    }

    public override void AnimationTrigger()
    {
        base.AnimationTrigger();
    }

    public override void CheckState()
    {
        base.CheckState();
    }

    public override void Enter()
    {
        base.Enter();
        player.CanJump = false;

        // Disable gravity
        player.Body.gravityScale = 0;
    }

    public override void Exit()
    {
        // Restore gravity
        player.Body.gravityScale = 5;
        
        base.Exit();
    }

    public override void LogicUpdate()
    {
        base.LogicUpdate();

        if (player.CanMove) {
            // Handle movement
            player.SetVelocityX(player.ClimbingSpeed * xInput);
            player.SetVelocityY(player.ClimbingSpeed * yInput);

            if ((player.CheckIfGrounded() && yInput == 0) || !player.IsOnLadder) {
                player.Animator.speed = 1f;
                playerStateMachine.ChangeState(player.IdleState);
            }
            else if (player.IsOnLadder) {
                if (yInput == 0) {
                    player.Animator.speed = 0f;
                }
                else {
                    player.Animator.speed = 1f;
                }
            }
        } else {
            player.Animator.speed = 0;

            player.SetVelocityY(0);
            player.SetVelocityX(0);
        }
    }

    public override void PhysicsUpdate()
    {
        base.PhysicsUpdate();
    }
}
