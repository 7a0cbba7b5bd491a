/// <summary>
/// Calls Interact with ExecutionTrigger on the EventManager at EventManagerPath, or at
/// EventObjectName when the path is null or empty. Only an active object with an active, enabled
/// EventManager is triggered; otherwise nothing happens. The event completes either way.
/// </summary>
public class EventManagerTriggerEvent : BaseEvent{
    public string EventManagerPath;

    public ExecutionTrigger ExecutionTrigger;

    public override string EventType => "Event Manager Trigger";

    public override void ProcessEvent() {
        var eventManagerSource = EventManagerPath;
        if (string.IsNullOrEmpty(eventManagerSource)) {
            eventManagerSource = EventObjectName;
        }
        
        var eventManagerObject = GameObjectExtensions.FindExt(eventManagerSource);
        if (eventManagerObject != null && eventManagerObject.activeInHierarchy) {
            var eventManager = eventManagerObject.GetComponent<EventManager>();
            if (eventManager != null && eventManager.isActiveAndEnabled) {
                eventManager.Interact(this.ExecutionTrigger);
            }
        }
        CompleteEvent();
    }
}
