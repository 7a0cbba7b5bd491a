/// <summary>
/// Holds a target event ID and page; ProcessEvent itself does nothing.
/// </summary>
public class ScriptJumpEvent : BaseEvent
{
    public int JumpToEventId;
    public string JumpToEventPage;

    public override string EventType => "Script Jump Event";

    public override void ProcessEvent()
    {
    }
}
