/*
 * One-shot jump. Enter clears CanJump, removes friction, sets the upward JumpVelocity, plays the
 * jump sound and marks the ability done, so the next AbilityState update moves to InAirState.
 */
using UnityEngine;

public class JumpState : AbilityState{
    public JumpState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "inAir"){
    }

    public override void Enter(){
        base.Enter();

        player.CanJump = false;
        player.ApplyNoFriction();
        player.SetVelocityY(player.JumpVelocity);
        SoundManager.Instance.PlaySingle(player.JumpSound, false);
        isAbilityDone = true;
    }

    public override void Exit(){
        base.Exit();
    }
}
