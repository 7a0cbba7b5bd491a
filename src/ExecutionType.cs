/*
 * Serializable choice between running an event only once and running it without limit.
 */
using System;

[Serializable]
public enum ExecutionType
{
    RunOnlyOnce,
    Infinite
}
