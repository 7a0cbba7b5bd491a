/// <summary>
/// Applies player changes in one step. Unless set to NoChange, it sets the armor flag in player
/// data and switches the player's state machine to idle or kneeling. It then sets the OSC manager's
/// CG-event flag to match ShowCGControlsOnly, writing only when the flag differs. The event
/// completes at once after these changes.
/// </summary>
public class ModifyPlayerEvent : BaseEvent
{
    public SwitchToPlayerState PlayerState;
    public bool ShowCGControlsOnly;
    public PlayerWearingArmorState WearingArmor;

    public override string EventType => "Modify Player";

    public override void ProcessEvent()
    {
        if (WearingArmor != PlayerWearingArmorState.NoChange)
        {
            DataManager.Instance.PlayerData.HasArmor = WearingArmor == PlayerWearingArmorState.On;
        }

        if (PlayerState != SwitchToPlayerState.NoChange)
        {
            var player = Player.Instance;
            switch (PlayerState)
            {
                case SwitchToPlayerState.Idle:
                    player.PlayerStateMachine.ChangeState(player.IdleState);
                    break;
                case SwitchToPlayerState.Kneel:
                    player.PlayerStateMachine.ChangeState(player.KneelingState);
                    break;
            }
        }

        if (ShowCGControlsOnly && !OSCManager.Instance.ShowingCGEvent)
        {
            OSCManager.Instance.ShowingCGEvent = true;
        }
        else if (!ShowCGControlsOnly && OSCManager.Instance.ShowingCGEvent)
        {
            OSCManager.Instance.ShowingCGEvent = false;
        }

        CompleteEvent();
    }
}
