using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When the event is processed this event will show a choice message to user.
/// </summary>
[Serializable]
public class ChoiceEvent : BaseEvent{
    [SerializeField] public List<Choice> Choices;

    public override string EventType => "Choice";

    /// <summary>
    /// Starts with an empty list so the choice list is never null on a new instance.
    /// </summary>
    public ChoiceEvent() {
        Choices = new List<Choice>();
    }

    public override void ProcessEvent() {
        FindObjectOfType<ChoiceManager>().DisplayChoice(this);
    }
}
