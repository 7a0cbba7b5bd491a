/*
 * Stopping after a run. Horizontal velocity is forced to zero on entry and on every update. With
 * no input it goes idle once the animation finishes; new input resumes RunState or WalkState.
 */
using UnityEngine;

public class RunStopState : GroundedState {
    public RunStopState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "runStop") {
    }

    public override void Enter(){
        base.Enter();
        player.SetVelocityX(0f);
        player.ApplyFullFriction();
    }

    public override void LogicUpdate(){
        base.LogicUpdate();
        this.player.SetVelocityX(0f);
        if ((this.xInput == 0 && !this.isExitingState) && base.isAnimationFinished) {
            base.playerStateMachine.ChangeState(this.player.IdleState);
        } else if (this.xInput != 0 && this.isRunning) {
            base.playerStateMachine.ChangeState(this.player.RunState);
        } else if (this.xInput != 0) {
            base.playerStateMachine.ChangeState(this.player.WalkState);
        }
    }
}
