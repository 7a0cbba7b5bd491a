/*
 * Starts or stops the PlayableDirector on the object at TimelinePath, then completes immediately
 * without waiting for playback. Any other action value only completes the event.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineEvent : BaseEvent
{
    public TimelineAction Action;

    public string TimelinePath;

    public override string EventType => "Timeline";

    private PlayableDirector GetTimeline()
    {
        // get the PlayableDirector
        PlayableDirector playable = null;
        GameObject timeline = TimelinePath.FindExt();

        if (timeline != null)
        {
            // Yields null when the object is missing or has no PlayableDirector. Both callers then
            // do nothing rather than throw.
            playable = timeline.GetComponent<PlayableDirector>();
        }

        return playable;
    }

    public override void ProcessEvent()
    {
        if (Action == TimelineAction.Start)
        {
            StartTimeline();
        }
        else if (Action == TimelineAction.Stop)
        {
            StopTimeline();
        }
        CompleteEvent();
    }

    private void StartTimeline()
    {
        PlayableDirector timeline = GetTimeline();
        if (timeline != null)
        {
            timeline.Play();
        }
    }

    private void StopTimeline()
    {
        PlayableDirector timeline = GetTimeline();
        if (timeline != null)
        {
            timeline.Stop();
        }
    }
}
