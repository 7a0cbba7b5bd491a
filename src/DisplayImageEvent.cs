/*
 * Passes its sprite to GeneralMessageManager.DisplayImage; completion is not raised here.
 */
using UnityEngine;
using GameScripts.EventManagers;

public class DisplayImageEvent : BaseEvent{
    public Sprite ImageToDisplay;

    public override string EventType => "Display Image";

    public override void ProcessEvent(){
        FindObjectOfType<GeneralMessageManager>().DisplayImage(this);
    }
}
