/*
 * Serializable dictionary of ObjectState values by string key; DataManager clears it on reset and
 * saves it whole.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class ObjectStateDataStructure : Dictionary<string, ObjectState>
{
    public ObjectStateDataStructure()
    {
    }

    public ObjectStateDataStructure(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
