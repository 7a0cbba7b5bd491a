/*
 * Serializable choices of what sets an event running, from auto-run to system trigger.
 */
using System;

[Serializable]
public enum ExecutionTrigger
{
    AutoRun,
    WalkOver,
    Interaction,
    Up,
    Down,
    SystemTrigger
}
