/*
 * Brief landing state with full friction. Horizontal input leaves at once for RunState or
 * WalkState; otherwise it waits for the land animation to finish and goes idle. CanJump is
 * restored on Exit.
 */
using UnityEngine;

public class LandingState : GroundedState{
    public LandingState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "land"){
    }

    public override void Enter(){
        base.Enter();
        player.ApplyFullFriction();
    }

    public override void Exit(){
        this.player.CanJump = true;
        base.Exit();
    }

    public override void LogicUpdate(){
        base.LogicUpdate();

        // A jump press during landing is passed to UseJumpInput and does not start a jump from
        // this state.
        if (jumpInput) {
            player.PlayerInputHandler.UseJumpInput();
        }
        if (this.xInput != 0) {
            if (this.isRunning) {
                base.playerStateMachine.ChangeState(this.player.RunState);
            }
            else{
                base.playerStateMachine.ChangeState(this.player.WalkState);
            }
        }
        else if (base.isAnimationFinished) {
            base.playerStateMachine.ChangeState(this.player.IdleState);
        }
    }
}
