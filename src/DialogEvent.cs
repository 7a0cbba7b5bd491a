using System;
using UnityEngine;
using GameScripts.EventManagers;

/// <summary>
/// When this event is processed this event will show dialog in the Dialog UI.
/// </summary>
[Serializable]
public class DialogEvent : BaseEvent{

    /// <summary>
    /// Runtime-only display state, not saved in the asset.
    /// </summary>
    [NonSerialized] public bool ClosingFlag;

    [NonSerialized] public float CurrentDisplayTime;

    [SerializeField] public DialogBubbleLocation DialogBubbleLocation;

    /// <summary>
    /// Kept as a string. An empty value is passed on to DialogManager to read.
    /// </summary>
    [SerializeField] public string DisplayForTime = string.Empty;

    public bool FollowSpeaker = true;

    [SerializeField] public string Speaker;

    [SerializeField] public SpeakerBubbleType SpeakerBubbleType;

    [SerializeField] [TextArea(5, 10)] public string Text;

    public override string EventType => "Dialog";

    public override void ProcessEvent(){
        FindObjectOfType<DialogManager>().DisplayDialog(this);
    }
}
