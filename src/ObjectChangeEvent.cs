/*
 * Enables or disables a scene object and records the result in DataManager's object-state table,
 * keyed by the object's transform path. The target is ObjectName, or the event's own object name
 * when ObjectName is empty. If no object is found, the event throws instead of completing.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectChangeEvent : BaseEvent
{
    [SerializeField]
    public string ObjectName;

    [SerializeField]
    public ObjectChangeEventType ObjectChangeEventType;

    public override string EventType => "Object Change";

    public override void ProcessEvent()
    {
        GameObject eventObject = null;
        string objectPath = string.Empty;

        // An empty ObjectName means the event acts on its own object, EventObjectName.
        if (ObjectName != string.Empty)
        {
            eventObject = ObjectName.FindExt();
        }
        else
        {
            eventObject = EventObjectName.FindExt();
        }

        if (eventObject != null)
        {
            // The state entry is keyed by this path and is created on the first change. Later
            // changes to the same object update that one entry.
            objectPath = eventObject.transform.GetPath();
            // look up object state in the object data element
            // if it isn't there add it
            if (!DataManager.Instance.ObjectStateDataStructure.TryGetValue(objectPath, out var objectState))
            {
                objectState = new ObjectState
                {
                    ObjectName = objectPath
                };
                DataManager.Instance.ObjectStateDataStructure.Add(objectPath, objectState);
            }

            switch (ObjectChangeEventType)
            {
                case ObjectChangeEventType.Disable:
                    eventObject.SetActiveRecursivelyExt(false);
                    objectState.Enabled = false;
                    break;

                case ObjectChangeEventType.Enable:
                    eventObject.SetActiveRecursivelyExt(true);
                    objectState.Enabled = true;
                    break;

                // The ObjectOnly variants call SetActive on this object alone, while Disable and
                // Enable go through the recursive extension. The stored state is the same either
                // way.
                case ObjectChangeEventType.DisableObjectOnly:
                    eventObject.SetActive(false);
                    objectState.Enabled = false;
                    break;

                case ObjectChangeEventType.EnableObjectOnly:
                    eventObject.SetActive(true);
                    objectState.Enabled = true;
                    break;
            }
        }
        else
        {
            throw new Exception("Could not find object to change:" + (string.IsNullOrEmpty(ObjectName) ? EventObjectName : ObjectName));
        }
        CompleteEvent();
    }
}
