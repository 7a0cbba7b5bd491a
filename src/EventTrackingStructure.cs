/*
 * Dictionary from event key to a run count, used to remember which run-once events have run. The
 * serialization constructor lets the Dictionary base restore its contents.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class EventTrackingStructure : Dictionary<string, int>
{
    public string Name
    {
        get
        {
            return "EventTracking";
        }
    }

    public EventTrackingStructure()
    {
    }

    public EventTrackingStructure(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public void Initialize()
    {
        Clear();
    }
}
