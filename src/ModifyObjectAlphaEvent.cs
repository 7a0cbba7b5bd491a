/*
 * Holds an object path and an alpha operation, and passes itself to
 * UIObjectsManager.ProcessModifyObjectAlphaEvent; completion is not raised here.
 */
using System;
using UnityEngine;

public class ModifyObjectAlphaEvent : BaseEvent{
    public ModifyObjectAlphaEventType ModifyObjectAlphaEventType;
    public string ObjectPath;

    public override string EventType => "Modify Object Alpha";

    public override void ProcessEvent(){
        FindObjectOfType<UIObjectsManager>().ProcessModifyObjectAlphaEvent(this);
    }
}
