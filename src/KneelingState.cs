/*
 * Kneel sequence driven by Animator bools. Enter starts the kneel animation and denies movement.
 * When that finishes, the kneelIdle pose is set. Up input starts the stand animation, and when
 * that finishes the state returns to IdleState. Exit clears stand and allows movement again.
 */
using UnityEngine;

public class KneelingState : GroundedState {
    private bool kneelAnimationPlayed;
    private bool standAnimationPlayed;

    public KneelingState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "kneelIdle") {
        this.OnDenyMovementForceIdleState = false;
    }

    /// <summary>
    /// Does not call base.Enter. It sets the current state, start time and finish flags itself.
    /// </summary>
    public override void Enter(){
        this.player.CurrentState = this.AnimationName;
        this.CheckState();
        this.player.Animator.SetBool("kneel", true);
        this.kneelAnimationPlayed = true;
        this.startTime = Time.time;
        this.isAnimationFinished = false;
        this.isExitingState = false;
        this.player.DenyMovement(false);
    } 

    public override void Exit(){
        this.player.Animator.SetBool("stand", false);
        this.player.AllowMovement();
        base.Exit();
    }

    public override void LogicUpdate(){
        base.LogicUpdate();

        // isAnimationFinished is cleared after each use, so the next finish report moves the
        // sequence one step.
        if (this.isAnimationFinished && this.kneelAnimationPlayed) {
            this.player.Animator.SetBool("kneel", false);
            this.player.Animator.SetBool(this.AnimationName, true);
            this.kneelAnimationPlayed = false;
            this.isAnimationFinished = false;
        }
        else if (this.isAnimationFinished && this.standAnimationPlayed) {
            this.isAnimationFinished = false;
            this.standAnimationPlayed = false;
            this.player.PlayerStateMachine.ChangeState(this.player.IdleState);
        }

        if (this.yInput > 0) {
            this.player.Animator.SetBool("stand", true);
            this.player.Animator.SetBool(this.AnimationName, false);
            this.standAnimationPlayed = true;
        }
    }
}
