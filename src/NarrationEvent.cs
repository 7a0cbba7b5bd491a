/*
 * Carries narration text and passes itself to the scene's GeneralMessageManager for display,
 * without completing itself here.
 */
using UnityEngine;
using GameScripts.EventManagers;

public class NarrationEvent : BaseEvent
{
    public string Text;
    public override string EventType => "Narration";

    public override void ProcessEvent()
    {
        FindObjectOfType<GeneralMessageManager>().DisplayNarrationEvent(this);
    }
}
