/*
 * Airborne player state. It waits 0.1 s after entry before checking for ground, then lands on
 * ground or slope contact, grabs a ladder, or otherwise applies horizontal air control and feeds
 * vertical speed to the Animator. The timer is reset in Exit, so each airborne spell waits again.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Class that represents the InAirState.
/// </summary>
public class InAirState : PlayerState{
    private float currentWaitTime;
    private float waitTimeBeforeCheck = 0.1f;

    /// <summary>
    /// InAirState constructor.
    /// </summary>
    /// <param name="player"> The player that is using this state. </param>
    /// <param name="playerStateMachine"> The state machine that owns this state. </param>
    public InAirState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "inAir"){
    }

    public override void AnimationFinishTrigger(){
        base.AnimationFinishTrigger();
    }

    public override void CheckState(){
        base.CheckState();
    }

    public override void Enter(){
        base.Enter();
        player.ApplyNoFriction();
    }

    public override void Exit(){
        this.currentWaitTime = 0f;
        base.Exit();
    }

    public override void LogicUpdate(){
        base.LogicUpdate();

        // A jump press in the air is passed to UseJumpInput and triggers nothing here.
        if (jumpInput) {
            player.PlayerInputHandler.UseJumpInput();
        }
        if (this.currentWaitTime < this.waitTimeBeforeCheck) {
            this.currentWaitTime += Time.deltaTime;
        }
        else {
            // Checked only after the wait, so contact still reported just after a jump does not
            // end it at once.
            if (this.isGrounded || this.isOnSlope) {
                base.playerStateMachine.ChangeState(this.player.LandingState);
            }
            else if (this.player.IsOnLadder) {
                this.player.SetVelocityY(0f);
                base.playerStateMachine.ChangeState(this.player.ClimbingLadderState);
            }
            else{
                this.player.CheckIfShouldFlip(xInput);
                // Air control uses full ground speed: for example, xInput 0.5 with WalkingSpeed 4
                // gives a horizontal velocity of 2.
                this.player.SetVelocityX(((this.isRunning? this.player.RunningSpeed : this.player.WalkingSpeed) * this.xInput));
                this.player.Animator.SetFloat("yVelocity", this.player.CurrentVelocity.y);
            }
        }
    }

    public override void PhysicsUpdate(){
        base.PhysicsUpdate();
    }
}
