/*
 * Starts several movement events together through the scene's MovementManager and completes once
 * each of them has reported completion. Each child's OnEventComplete is hooked to a counter. The
 * handler unhooks itself, so later completions of that child are not counted again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ParallelMovementEvent : BaseEvent
{
    public List<MovementEvent> EventsToRun;
    private int numberOfEventsComplete;
    private int numberOfEventsToRun;

    public ParallelMovementEvent()
    {
        EventsToRun = new List<MovementEvent>();
    }

    private void ParallelEventCompleted(BaseEvent finishedEvent)
    {
        finishedEvent.OnEventComplete -= ParallelEventCompleted;
        numberOfEventsComplete++;

        if (numberOfEventsComplete == numberOfEventsToRun)
        {
            CompleteEvent();
        }
    }

    public override void ProcessEvent()
    {
        // An empty list has no child to report, so it completes at once below.
        numberOfEventsToRun = EventsToRun.Count;
        var movementManager = FindObjectOfType<MovementManager>();

        foreach (var movementEvent in EventsToRun)
        {
            movementEvent.OnEventComplete += ParallelEventCompleted;
            movementManager.AddEvent(movementEvent);
        }

        // The counter is reset on every run, so a second ProcessEvent starts counting from zero.
        numberOfEventsComplete = 0;
        movementManager.RunEvents = true;

        if (numberOfEventsToRun == 0)
        {
            CompleteEvent();
        }
    }

    public override string EventType => "Parallel Movement";
}
