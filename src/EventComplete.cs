/// <summary>
/// Callback type that takes a BaseEvent as its only argument.
/// </summary>
public delegate void EventComplete(BaseEvent baseEvent);
