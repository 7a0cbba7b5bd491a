/*
 * A serializable record of an object's name, enabled flag and position. The position is stored as
 * three separate floats behind a Vector3 property.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectState
{
    private float xPosition;
    private float yPosition;
    private float zPosition;

    public Vector3 CurrentPosition
    {
        get => new Vector3(xPosition, yPosition, zPosition);
        set
        {
            xPosition = value.x;
            yPosition = value.y;
            zPosition = value.z;
        }
    }

    public bool Enabled;
    public string ObjectName;
}
