using System;
using UnityEngine;
using GameScripts.EventManagers;

/// <summary>
/// When this event is processed this event will show dialog in the conversation UI.
/// </summary>
[Serializable]
public class ConversationDialogEvent : BaseEvent{

    [SerializeField] public string Speaker;
    [SerializeField] public SpeakerBubbleType SpeakerBubbleType;
    [SerializeField] [TextArea(5, 10)] public string Text;

    public override string EventType => "Conversation - Dialog";

    public override void ProcessEvent(){
        // The ConversationManager completes the event, usually after the dialog is dismissed.
        FindObjectOfType<ConversationManager>().DisplayDialog(this);
    }
}
