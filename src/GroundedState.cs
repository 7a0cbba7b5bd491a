/*
 * Base for the ground states that watches for a fall. After more than 0.25 s of downward motion
 * with neither ground nor slope contact, it switches to InAirState.
 */
using UnityEngine;

public class GroundedState : PlayerState{
    private float currentYVelocity;
    private float currentFallDetectionTime;
    private float fallDetectionTime = 0.25f;

    public GroundedState(Player player, PlayerStateMachine playerStateMachine, string animationName) : base(player, playerStateMachine, animationName){
    }

    public override void CheckState(){
        base.CheckState();
    }

    public override void Enter(){
        base.Enter();
    }

    public override void Exit(){
        base.Exit();
    }

    public override void LogicUpdate(){
        base.LogicUpdate();
        this.currentYVelocity = this.player.CurrentVelocity.y;
        // Counts only while moving downward faster than 0.05 and touching neither ground nor a
        // slope. The timer starts again from zero for each separate fall.
        if ((!this.isGrounded && !this.isOnSlope && -0.05 > this.currentYVelocity)) {
            this.currentFallDetectionTime += Time.deltaTime;
            // At 60 frames per second each frame adds about 0.0167, so the switch comes around the
            // 16th frame of continuous falling, when the total first passes 0.25.
            if (this.currentFallDetectionTime > this.fallDetectionTime) {
                // Cleared before leaving, so a later return to this state starts counting from
                // zero.
                this.currentFallDetectionTime = 0f;
                this.player.PlayerStateMachine.ChangeState(this.player.InAirState);
            }
        } else {
            this.currentFallDetectionTime = 0f;
        }
    }

    public override void PhysicsUpdate(){
        base.PhysicsUpdate();
    }
}
