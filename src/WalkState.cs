/*
 * Walking on the ground. Each update, while the player can move and no movement event is running,
 * it flips the player and sets horizontal velocity, then checks jump, ladder and input, in that
 * order.
 */
using UnityEngine;

public class WalkState : GroundedState {
    public WalkState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "walk") {}

    public override void Enter(){
        //Runs when entering this state
        base.Enter(); //Run base enter code. This contains code that is needed by most states.
        player.ApplyNoFriction();
    }

    public override void LogicUpdate() {
        base.LogicUpdate();
        if (this.player.CanMove && !this.player.ExecutingMovementEvent) {
            this.player.CheckIfShouldFlip(this.xInput);
            // For example, WalkingSpeed 3 and xInput -1 give a velocity of -3, moving left.
            this.player.SetVelocityX((this.player.WalkingSpeed * this.xInput));
            
            if (!this.player.CanJump) {
                bool isOnGround = this.player.CheckIfGrounded() || this.player.CheckIfOnSlope();
                if (isOnGround) {
                    this.player.CanJump = true;
                }
            }

            // Jump is checked before the ladder, so a jump press wins, and the return skips the
            // later checks for this update.
            if (((base.jumpInput && this.player.CanJump) && (!this.player.ExecutingEvents))) {
                base.playerStateMachine.ChangeState(this.player.JumpState);
                return;
            }
            
            if (this.player.IsOnLadder) {
                bool shouldClimb = base.yInput!= 0f || !this.player.CheckIfGrounded();
                if (shouldClimb) {
                    base.playerStateMachine.ChangeState(this.player.ClimbingLadderState);
                    return;
                }
            }
            
            // No input goes to IdleState; input with running on switches to RunState.
            if (this.xInput == 0) {
                base.playerStateMachine.ChangeState(this.player.IdleState);
            }
            else if(this.isRunning && this.xInput != 0) {
                base.playerStateMachine.ChangeState(this.player.RunState);
            }
        }
    }
}
