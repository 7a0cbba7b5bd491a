using System;
using UnityEngine;
using GameScripts.EventManagers;

/// <summary>
/// When this event is processed a general message will displayed to the user.
/// </summary>
[Serializable]
public class GeneralMessageEvent : BaseEvent{

    [SerializeField] [TextArea(5, 10)] public string Text;

    public override string EventType => "General Message";

    public override void ProcessEvent(){
        // GeneralMessageManager completes the event once the message is closed.
        FindObjectOfType<GeneralMessageManager>().DisplayGeneralMessage(this);
    }
}
