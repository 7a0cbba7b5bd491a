using UnityEngine;

public class RunState : GroundedState{
    /// <summary>
    /// Seconds of zero horizontal input built up while running. It is reset when the run starts,
    /// when input comes back and when switching to RunStopState.
    /// </summary>
    private float currentRunStopDelay;
    /// <summary>
    /// Short grace period so a brief release of direction does not trigger the run-stop animation.
    /// About four to five frames at 60 fps.
    /// </summary>
    private float runStopTimeDelay = 0.07f;

    public RunState(Player player, PlayerStateMachine playerStateMachine) : base(player, playerStateMachine, "run"){
    }

    public override void Enter(){
        //Runs when entering this state
        base.Enter(); //Run base enter code. This contains code that is needed by most states.
        // No friction while moving, so the set horizontal speed is not slowed by contact with the
        // ground.
        player.ApplyNoFriction();
        // A new run starts without delay left over from an earlier one.
        this.currentRunStopDelay = 0f;
    }

    public override void LogicUpdate(){
        base.LogicUpdate();
        if (player.CanMove) {
            this.player.CheckIfShouldFlip(this.xInput);
            // Speed is set before the transition checks, so the player moves this frame even if
            // the state changes.
            this.player.SetVelocityX((this.player.RunningSpeed * this.xInput));
            
            // The delay only builds up while there is no input. Input coming back clears it, so
            // time from separate releases does not add up.
            if (this.xInput == 0) {
                this.currentRunStopDelay += Time.deltaTime;
            } else {
                this.currentRunStopDelay = 0f;
            }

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
                bool shouldClimb = base.yInput!= 0f || !this.player.CheckIfGrounded();
                if (shouldClimb) {
                    base.playerStateMachine.ChangeState(this.player.ClimbingLadderState);
                    return;
                }
            }
            
            // After about 0.07 s of no input, enters the skid-to-stop state. If run is released
            // while still moving, switches to walking instead.
            if ((this.xInput == 0 && this.currentRunStopDelay >= this.runStopTimeDelay)) {
                this.currentRunStopDelay = 0f;
                base.playerStateMachine.ChangeState(this.player.RunStopState);
            } else if(!this.isRunning && this.xInput != 0) {
                base.playerStateMachine.ChangeState(this.player.WalkState);
            }
        }
    }
}
