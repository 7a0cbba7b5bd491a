using UnityEngine;

/// <summary>
/// When this event is processed it will pause the user for a specified time before moving to the next event.
/// </summary>
public class DelayEvent : BaseEvent{

    /// <summary>
    /// Kept as a string. PlayTimeManager parses it and completes the event when the delay ends.
    /// </summary>
    [SerializeField] public string DelayTime = string.Empty;
    public bool WaitForMovementToStop;

    public override string EventType => "Delay";

    public override void ProcessEvent(){
        FindObjectOfType<PlayTimeManager>().RunDelayEvent(this);
    }
}
