/// <summary>
/// This event holds some text that is only seen in the editor. Use this event to put notes in your event sequence.
/// </summary>
public class CommentEvent : BaseEvent{

    public string Text;

    public override string EventType => "Comment";

    /// <summary>
    /// Marked ignorable so the event runner can skip it, and it completes right away if run.
    /// </summary>
    public override bool IgnoreEvent => true;

    public override void ProcessEvent(){
        CompleteEvent();
    }
}
