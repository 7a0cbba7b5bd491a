using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class EventPage : ScriptableObject
{
    public FacingDirection CharacterCurrentFacingDirection;

    [SerializeField]
    public Conditions Conditions;

    [SerializeField]
    public List<BaseEvent> Events;

    [SerializeField]
    public ExecutionType ExecutionType;

    [SerializeField]
    public ExecutionTrigger ExecutionTrigger;

    [SerializeField]
    public string Name;

    [SerializeField]
    public bool ChangeCharacterFacing = true;

    [SerializeField]
    public FacingDirection CharacterFacingDirection = FacingDirection.FacePlayer;

    public EventPage()
    {
        Events = new List<BaseEvent>();
    }

    /// <summary>
    /// No Conditions asset means the page always runs.
    /// </summary>
    public bool CanRun()
    {
        bool canRun = true;

        if (Conditions != null)
        {
            canRun = Conditions.IsSatisfied();
        }

        return canRun;
    }

    public bool HasCondition()
    {
        bool hasCondition = false;

        if (Conditions != null)
        {
            hasCondition = Conditions.HasCondition();
        }

        return hasCondition;
    }

    /// <summary>
    /// Shifts a particular event's ID downward.  The ID of the event above
    /// it will be updated as well
    /// </summary>
    public void ShiftEventDown(int currentEventId)
    {
        // Single throws unless exactly one event has the ID, so IDs must stay unique.
        var eventToShift = Events.Single(events => events.Id == currentEventId);
        var eventAboveToShift = Events.SingleOrDefault(events => events.Id == currentEventId - 1);

        // Swaps IDs with the previous event; at the first ID nothing changes. The list is then
        // re-sorted so order matches IDs.
        if (eventAboveToShift != null)
        {
            // shifting to left
            eventAboveToShift.Id++;
            eventToShift.Id--;
        }

        Events = Events.OrderBy(events => events.Id).ToList();
    }

    /// <summary>
    /// Shifts all events one ID to the left that come after the event
    /// that was removed
    /// </summary>
    public void ShiftEventsDown(int removedEventId)
    {
        // Closes the gap after a removal: IDs 0,1,3,4 with 2 removed become 0,1,2,3.
        foreach (var events in Events.Where(events => events.Id > removedEventId).ToList())
        {
            events.Id--;
        }

        Events = Events.OrderBy(events => events.Id).ToList();
    }

    /// <summary>
    /// Shifts a particular event's ID upward.  The ID of the event below
    /// it will be updated as well
    /// </summary>
    public void ShiftEventUp(int currentEventId)
    {
        var eventToShift = Events.Single(events => events.Id == currentEventId);
        // Swaps with the next event; at the last ID nothing changes.
        var eventBelowToShift = Events.SingleOrDefault(events => events.Id == currentEventId + 1);

        if (eventBelowToShift != null)
        {
            // shifting to right
            eventBelowToShift.Id--;
            eventToShift.Id++;
        }

        Events = Events.OrderBy(events => events.Id).ToList();
    }

    /// <summary>
    /// Shifts every event to the right by one ID that comes after
    /// the added event
    /// </summary>
    public void ShiftEventsUp(int addedEventId)
    {
        // Frees addedEventId for a new event: 0,1,2 with 1 added become 0,2,3.
        foreach (var events in Events.Where(events => events.Id >= addedEventId).ToList())
        {
            events.Id++;
        }

        Events = Events.OrderBy(events => events.Id).ToList();
    }
}
