/*
 * Standing still on the ground. Enter stops horizontal motion and applies full friction. Each
 * update, while the player can move, it checks jump, then ladder, then horizontal input. Input
 * leads to WalkState, and running is reached from there.
 */
using UnityEngine;

public class IdleState : GroundedState{
    public IdleState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "idle"){
        this.OnDenyMovementForceIdleState = false;
    }

    public override void Enter(){
        base.Enter();
        player.SetVelocityX(0f);
        player.ApplyFullFriction();
    }

    public override void LogicUpdate(){
        base.LogicUpdate();
        if (this.player.CanMove) {
            // CanJump is restored here once ground or slope contact is seen, so a jump becomes
            // possible again after landing.
            if (!this.player.CanJump) {
                bool isOnGround = this.player.CheckIfGrounded() || this.player.CheckIfOnSlope();
                if (isOnGround) {
                    this.player.CanJump = true;
                }
            }

            if (((base.jumpInput && this.player.CanJump) && (!this.player.ExecutingEvents))) {
                base.playerStateMachine.ChangeState(this.player.JumpState);
                return;
            }

            if (this.player.IsOnLadder) {
                // Any vertical input, or losing ground contact, starts climbing.
                bool shouldClimb = base.yInput!= 0f || !this.player.CheckIfGrounded();
                if (shouldClimb) {
                    base.playerStateMachine.ChangeState(this.player.ClimbingLadderState);
                    return;
                }
            }

            bool isMoving = base.xInput != 0f;
            if (isMoving) {
                base.playerStateMachine.ChangeState(this.player.WalkState);
            }
        }
    }
}
