/*
 * Names the phases of a camera shake: begin, finish or quick.
 */
using System;

[Serializable]
public enum CameraShakeEventType
{
    Begin,
    Finish,
    Quick
}
