/*
 * Global settings stored as integers under the name System. GetTextSpeed maps GlobalTextSpeed 0 to
 * 0.05 and 2 to 0.01, and any other or missing value to 0.025. GetVolume divides GlobalVolume by
 * ten, so 7 gives 0.7, and returns 1 when the key is absent.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class SystemDataStructure : PersistedDataStructure
{
    public override string Name
    {
        get
        {
            return "System";
        }
    }

    public SystemDataStructure()
    {
    }

    public SystemDataStructure(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public float GetTextSpeed()
    {
        var textSpeed = 0.025f;

        if (ContainsKey("GlobalTextSpeed"))
        {
            var configuredValue = this["GlobalTextSpeed"];
            if (configuredValue == 0)
            {
                textSpeed = 0.05f;
            }
            else if (configuredValue == 2)
            {
                textSpeed = 0.01f;
            }
        }
        return textSpeed;
    }

    public float GetVolume()
    {
        var volumeLevelToReturn = 1f;

        if (ContainsKey("GlobalVolume"))
        {
            volumeLevelToReturn = this["GlobalVolume"] / 10.0f;
        }

        return volumeLevelToReturn;
    }
}
