/// <summary>
/// Holds the player's current state. ChangeState exits the old one, raises OnStateChange with the
/// old and new states, then enters the new one.
/// </summary>
public class PlayerStateMachine
{
    public PlayerState CurrentState { get; private set; }

    public void Initialize(PlayerState newState)
    {
        OnStateChange?.Invoke(CurrentState, newState);

        CurrentState = newState;
        CurrentState.Enter();
    }

    public event StateChange OnStateChange;

    public void ChangeState(PlayerState newState)
    {
        CurrentState?.Exit();

        Initialize(newState);
    }
}
