using System;
using GameScripts.EventManagers;

/// <summary>
/// When this event is processed the Conversation UI will start.
/// </summary>
[Serializable]
public class ConversationStartEvent : BaseEvent{
    public override string EventType => "Conversation - Start";

    public override void ProcessEvent(){
        // Opening the UI and completing the event are done by ConversationManager.
        FindObjectOfType<ConversationManager>().StartConversation(this);
    }
}
