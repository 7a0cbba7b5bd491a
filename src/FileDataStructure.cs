/*
 * Persisted string-to-int dictionary named File; DataManager keeps one in its DataStructures list.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class FileDataStructure : PersistedDataStructure
{
    public override string Name
    {
        get
        {
            return "File";
        }
    }

    public FileDataStructure()
    {
    }

    public FileDataStructure(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
