/*
 * Holds a clip, volume, channel and sound action, and hands the whole event to the SoundManager
 * singleton for processing.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundEvent : BaseEvent
{
    public int AmbientChannel;
    public AudioClip Clip;
    public SoundEventType SoundEventType;
    public float Volume;

    public override string EventType => "Sound";

    public override void ProcessEvent()
    {
        SoundManager.Instance.ProcessSoundEvent(this);
    }
}
