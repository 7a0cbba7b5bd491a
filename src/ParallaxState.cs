/*
 * Serializable snapshots of parallax backgrounds. Each ParallaxState names a background prefab and
 * lists its layers by child name, with their start and current positions. The current position is
 * kept as three float fields behind a Vector3 property, so only plain floats are serialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ParallaxLayerState
{
    public string LayerName;
    public float StartPosition;

    private float xPosition;
    private float yPosition;
    private float zPosition;

    public Vector3 CurrentPosition
    {
        get
        {
            return new Vector3(xPosition, yPosition, zPosition);
        }
        set
        {
            xPosition = value.x;
            yPosition = value.y;
            zPosition = value.z;
        }
    }
}

[Serializable]
public class ParallaxState
{
    public string ParallaxObjectName;

    public List<ParallaxLayerState> ParallaxLayerStates;

    public ParallaxState()
    {
        ParallaxLayerStates = new List<ParallaxLayerState>();
    }
}
