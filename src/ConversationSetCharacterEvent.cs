using System;
using UnityEngine;
using GameScripts.EventManagers;

/// <summary>
/// When the event is processed the sprite of this NPC will be changed
/// </summary>
[Serializable]
public class ConversationSetCharacterEvent : BaseEvent{

    [SerializeField] public string Character;

    [SerializeField] public FacingDirection FacingDirection;

    [SerializeField] public ConversationLocation Location;

    public override string EventType => "Conversation - Set Character";

    public override void ProcessEvent() {
        // Placing the portrait and completing the event are handled by ConversationManager.
        FindObjectOfType<ConversationManager>().SetCharacterLocation(this);
    }
}
