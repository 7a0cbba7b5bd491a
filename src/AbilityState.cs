/*
 * Base for player states that run a one-off action. Enter clears isAbilityDone, a subclass sets it
 * once its action is done, and LogicUpdate then moves to InAirState. CheckState also refreshes
 * isGrounded from the player.
 */
using UnityEngine;

public class AbilityState : PlayerState {
    protected bool isAbilityDone;

    public AbilityState(Player player, PlayerStateMachine playerStateMachine, string animationName) : base(player, playerStateMachine, animationName){
    }

    public override void AnimationFinishTrigger(){
        base.AnimationFinishTrigger();
    }

    public override void CheckState(){
        base.CheckState();
        this.isGrounded = this.player.CheckIfGrounded();
    }

    public override void Enter(){
        base.Enter();
        this.isAbilityDone = false;
    }

    public override void Exit(){
        base.Exit();
    }

    public override void LogicUpdate(){
        base.LogicUpdate();
        if (this.isAbilityDone) {
            base.playerStateMachine.ChangeState(this.player.InAirState);
        }
        // This check still runs after the switch above in the same update. On a ladder it zeroes
        // vertical speed and goes to ClimbingLadderState unless that state is already current.
        if (this.player.IsOnLadder) {
            if(playerStateMachine.CurrentState != player.ClimbingLadderState) {
                base.player.SetVelocityY(0f);
                base.playerStateMachine.ChangeState(this.player.ClimbingLadderState);
            }
        }
    }

    public override void PhysicsUpdate(){
        base.PhysicsUpdate();
    }
}
