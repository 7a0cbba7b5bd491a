using System;
using GameScripts.EventManagers;

/// <summary>
/// When this event is processed the currently running conversation will be terminated.
/// </summary>
[Serializable]
public class ConversationEndEvent : BaseEvent{

    public override string EventType => "Conversation - End";

    public override void ProcessEvent(){
        // Ending the conversation and completing the event are left to ConversationManager.
        FindObjectOfType<ConversationManager>().StopConversation(this);
    }
}
