/*
 * Base for named, serializable string-to-int dictionaries. Subclasses supply Name, and Initialize
 * empties the contents by default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public abstract class PersistedDataStructure : Dictionary<string, int>
{
    public PersistedDataStructure()
    {
    }

    public PersistedDataStructure(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public abstract string Name { get; }

    public virtual void Initialize()
    {
        Clear();
    }
}
