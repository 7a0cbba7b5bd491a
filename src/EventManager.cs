/*
 * Runs the scripted events of an object's EventCollection as a chain, one event page at a time. A
 * chain starts when the player interacts, when the player enters the trigger, or on its own once,
 * a tenth of a second after updates begin. Each event reports back through EventCompleted, which
 * records run-once events in the shared tracking dictionary and then advances by id, following
 * jumps and overrides. Parallel events start their successor at once and are counted, so the chain
 * ends only when the last one finishes. AllEventsDone then restores facing and player movement.
 */
using System;
using System.Linq;
using UnityEngine;

public class EventManager : Interactable
{
    /// <summary>
    /// Id of the event started most recently; -1 marks a chain that has no further event while
    /// parallel events are still running.
    /// </summary>
    [SerializeField]
    private int currentEventId;
    private EventPage currentEventPage;
    [SerializeField]
    private string currentEventPageName;
    /// <summary>
    /// Seconds accumulated before the auto-run trigger fires.
    /// </summary>
    private float delayBeforeAutoRun;
    public EventCollection EventCollection;
    private InputActions inputActions;
    private System.Collections.Generic.List<BaseEvent> parallelEvents;
    /// <summary>
    /// Counts parallel events that have started but not yet completed.
    /// </summary>
    [SerializeField]
    private int parallelEventsRunning;
    public bool PlayerInRange;
    /// <summary>
    /// Set once the auto-run trigger has been tried, so each instance tries it only once.
    /// </summary>
    private bool sceneLoadEventsRun;

    public override bool IsExecuting { get; set; }
    private EventTrackingStructure EventTracking
    {
        get
        {
            return DataManager.Instance.EventTrackingStructure;
        }
    }

    private OSCManager oscManager
    {
        get
        {
            return OSCManager.Instance;
        }
    }

    private Player player
    {
        get
        {
            return Player.Instance;
        }
    }

    /// <summary>
    /// -1 means no override; GetNextEventId uses the value once and then resets it.
    /// </summary>
    public int OverrideNextEventId { get; set; } = -1;
    /// <summary>
    /// Empty means no override; it is used once, the same way as OverrideNextEventId.
    /// </summary>
    public string OverrideEventPage { get; set; } = string.Empty;

    public override PlayerState RequiredPlayerState
    {
        get
        {
            return player.IdleState;
        }
    }

    /// <summary>
    /// The this != null check uses Unity's overloaded equality, which is false for a destroyed
    /// object, so a chain that ends after its object is gone does nothing. Facing is restored to
    /// the value RunEvents stored. On a restart the player's event and movement flags are left
    /// alone, since the chain starts again at once.
    /// </summary>
    private void AllEventsDone(bool executionRestart = false)
    {
        if (this != null)
        {
            SetNpcEventFlag(false);

            if (currentEventPage.ChangeCharacterFacing)
            {
                Character character = gameObject.GetComponentOrParentComponent<Character>();

                if (character != null)
                {
                    character.FacingDirection = currentEventPage.CharacterCurrentFacingDirection;
                }
            }

            if (!player.ExecutingMovementEvent)
            {
                if (!executionRestart)
                {
                    player.ExecutingEvents = false;
                    player.AllowMovement(false);
                }
            }

            IsExecuting = false;
        }
    }

    private void Awake()
    {
        inputActions = new InputActions();

        parallelEvents = new System.Collections.Generic.List<BaseEvent>();
    }

    /// <summary>
    /// A run-once event, or any event on a run-once page, is recorded under its key with the value
    /// 1. An existing key is left unchanged.
    /// </summary>
    private void EventCompleted(BaseEvent finishedEvent)
    {
        if (finishedEvent.ExecutionType == ExecutionType.RunOnlyOnce || currentEventPage.ExecutionType == ExecutionType.RunOnlyOnce)
        {
            var eventKey = GetEventKey(finishedEvent.Id);
            if (!EventTracking.ContainsKey(eventKey))
            {
                EventTracking.Add(eventKey, 1);
            }
        }

        // The handlers are removed so that a later run does not call them a second time.
        finishedEvent.OnEventComplete -= EventCompleted;
        finishedEvent.OnPeekNextEvent -= PeekNextEvent;

        // A sequential event advances the chain. A parallel event already started its successor in
        // RunEvent, so here it only leaves the count.
        if (!finishedEvent.RunInParallel)
        {
            RunNextEvent(finishedEvent);
        }
        else
        {
            parallelEventsRunning--;
            parallelEvents.Remove(finishedEvent);

            if (parallelEventsRunning <= 0)
            {
                parallelEventsRunning = 0;

                // RunNextEvent marks a chain that reached its end with -1; the last parallel
                // event to complete then ends it.
                if (currentEventId == -1)
                    AllEventsDone();
            }
        }
    }

    /// <summary>
    /// The key combines collection name, page name and event id. For example, collection Door, page
    /// Locked and id 3 give Door-Locked-3, so the same id on another page is tracked separately.
    /// </summary>
    private string GetEventKey(int eventId)
    {
        return $"{this.EventCollection.name}-{currentEventPage.Name}-{eventId}";
    }

    /// <summary>
    /// Starts from GetNextEventId, which may switch the current page, and then searches that page.
    /// It steps forward one id at a time while the candidate is a tracked run-once event, cannot
    /// run, or is ignored. Ids must be consecutive, because a gap returns null. Example: after id
    /// 3, if 4 is tracked as run-once and 5 can run, 5 is returned. SingleOrDefault throws if two
    /// events on a page share an id.
    /// </summary>
    private BaseEvent GetNextAvailableEvent(BaseEvent lastFinishedEvent)
    {
        var nextEventId = GetNextEventId(lastFinishedEvent);
        var nextEvent = currentEventPage.Events.SingleOrDefault(events => events.Id == nextEventId);

        if (nextEvent != null)
        {
            while ((nextEvent.ExecutionType == ExecutionType.RunOnlyOnce || currentEventPage.ExecutionType == ExecutionType.RunOnlyOnce) && EventTracking.ContainsKey(GetEventKey(nextEvent.Id)) || (!nextEvent.CanRun() || nextEvent.IgnoreEvent))
            {
                nextEvent = currentEventPage.Events.SingleOrDefault(events => events.Id == nextEvent.Id + 1);

                if (nextEvent == null)
                    break;
            }
        }

        return nextEvent;
    }

    /// <summary>
    /// The default is the last id plus one. A ScriptJumpEvent sets both the page and the id.
    /// Otherwise, pending overrides apply once and are reset; an override page with no override id
    /// continues at the last id plus one on the new page.
    /// </summary>
    private int GetNextEventId(BaseEvent lastFinishedEvent)
    {
        var nextEventId = lastFinishedEvent.Id + 1;

        if (lastFinishedEvent is ScriptJumpEvent)
        {
            var scriptJumpEvent = lastFinishedEvent as ScriptJumpEvent;

            if (!string.IsNullOrEmpty(scriptJumpEvent.JumpToEventPage))
            {
                if (scriptJumpEvent.JumpToEventPage != currentEventPage.Name)
                {
                    SetEventPage(scriptJumpEvent.JumpToEventPage);
                }
            }

            nextEventId = scriptJumpEvent.JumpToEventId;
        }
        else if (!string.IsNullOrEmpty(OverrideEventPage) || OverrideNextEventId != -1)
        {
            if (!string.IsNullOrEmpty(OverrideEventPage))
            {
                SetEventPage(OverrideEventPage);
                OverrideEventPage = string.Empty;
            }

            if (OverrideNextEventId > -1)
            {
                nextEventId = OverrideNextEventId;
                OverrideNextEventId = -1;
            }
        }

        return nextEventId;
    }

    public override void Interact(ExecutionTrigger trigger)
    {
        RunEvents(trigger);
    }

    private void OnDisable()
    {
        inputActions.Disable();
    }

    private void OnEnable()
    {
        inputActions.Enable();
    }

    /// <summary>
    /// Uses the same lookup as RunNextEvent, so a jump or pending override found here also switches
    /// the page or clears the override.
    /// </summary>
    private BaseEvent PeekNextEvent(BaseEvent currentEvent)
    {
        return GetNextAvailableEvent(currentEvent);
    }

    /// <summary>
    /// Walking in starts WalkOver events only when no chain is already running here.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            PlayerInRange = true;

            if (!IsExecuting)
                RunEvents(ExecutionTrigger.WalkOver);
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            PlayerInRange = false;
        }
    }

    /// <summary>
    /// Movement is denied unless a movement event is in control. The handlers are attached before
    /// the event runs, so a completion during the run is still caught. Jump events are completed
    /// here instead of running themselves. A parallel event is counted and its successor is started
    /// right away, without waiting for it to finish.
    /// </summary>
    private void RunEvent(BaseEvent eventToRun)
    {
        if (!player.ExecutingMovementEvent)
        {
            player.DenyMovement(true);
        }

        if (eventToRun.RunInParallel)
        {
            parallelEventsRunning++;
            parallelEvents.Add(eventToRun);
        }

        SetNpcEventFlag(true);
        currentEventId = eventToRun.Id;

        eventToRun.OnEventComplete += EventCompleted;
        eventToRun.OnPeekNextEvent += PeekNextEvent;
        eventToRun.EventObjectName = this.gameObject.transform.GetPath();
        eventToRun.EventManager = this;

        if (ShouldRunEventHere(eventToRun))
        {
            RunLocalEvent(eventToRun);
        }
        else
        {
            eventToRun.RunEvent();
        }

        if (eventToRun.RunInParallel)
        {
            RunNextEvent(eventToRun);
        }
    }

    private void RunLocalEvent(BaseEvent eventToRun)
    {
        if (eventToRun is ScriptJumpEvent)
        {
            eventToRun.CompleteEvent();
        }
    }

    /// <summary>
    /// Runs only when the refreshed page's trigger matches. The chosen event is the first one that
    /// has no tracking key and can run, so run-once events recorded earlier are skipped.
    /// </summary>
    public void RunEvents(ExecutionTrigger executionTrigger)
    {
        //Set Event Pages here to refresh any event conditions 
        SetEventPage();

        if (currentEventPage != null && currentEventPage.ExecutionTrigger == executionTrigger)
        {
            if (currentEventPage.ChangeCharacterFacing)
            {
                Character character = this.gameObject.GetComponentOrParentComponent<Character>();

                if (character != null)
                {
                    currentEventPage.CharacterCurrentFacingDirection = character.FacingDirection;
                    character.FacingDirection = currentEventPage.CharacterFacingDirection;
                }
            }

            var eventToRun = currentEventPage.Events.Where(events =>
                {
                    var canRun = false;
                    if (!EventTracking.ContainsKey(GetEventKey(events.Id)))
                    {
                        if (events.CanRun())
                        {
                            canRun = true;
                        }
                    }

                    return canRun;
                }).FirstOrDefault();

            if (eventToRun != null && eventToRun.CanRun())
            {
                IsExecuting = true;
                player.ExecutingEvents = true;

                RunEvent(eventToRun);
            }
        }
    }

    /// <summary>
    /// ForceNewInteraction ends the chain, so the player must trigger it again. A forced restart
    /// also ends it, but keeps the player's event state and reruns the page with its own trigger.
    /// Otherwise the next event runs; if there is none, the chain ends now when no parallel events
    /// remain, or is marked -1 so the last parallel completion ends it.
    /// </summary>
    private void RunNextEvent(BaseEvent lastFinishedEvent)
    {
        var nextEventToRun = GetNextAvailableEvent(lastFinishedEvent);

        if (lastFinishedEvent.ForceNewInteraction)
        {
            AllEventsDone();
        }
        else if (lastFinishedEvent.ForceExecutionRestart || lastFinishedEvent.EventForceExecutionRestart)
        {
            AllEventsDone(true);
            RunEvents(currentEventPage.ExecutionTrigger);
        }
        else
        {
            if (nextEventToRun != null)
            {
                RunEvent(nextEventToRun);
            }
            else
            {
                if (parallelEventsRunning == 0 && nextEventToRun == null)
                    AllEventsDone();
                else
                    currentEventId = -1;
            }
        }
    }

    private void SetNpcEventFlag(bool flagValue)
    {
        NPC npcData = this.gameObject.GetComponent<NPC>();

        if (npcData != null)
        {
            npcData.ExecutingEvents = flagValue;
        }
        else
        {
            //This is in place for child NPCs
            npcData = this.gameObject.GetComponentInParent<NPC>();
            if (npcData != null)
            {
                npcData.ExecutingEvents = flagValue;
            }
        }
    }

    /// <summary>
    /// Needs at least one page without a condition and throws otherwise. Pages are chosen in this
    /// order: the named page, if it is unconditional or its condition holds; then the first
    /// conditional page whose condition holds; then the first unconditional page. Example: with
    /// pages Default (no condition) and Open (condition met), a call with no name selects Open.
    /// </summary>
    private void SetEventPage(string eventPageName = null)
    {
        if (this.EventCollection != null)
        {
            var defaultEventPage = this.EventCollection.EventPages.FirstOrDefault(eventPages => !eventPages.HasCondition());

            if (defaultEventPage == null)
            {
                throw new Exception($"GameObject: {this.gameObject.name} - Missing at least 1 Event Page that does not have a condition");
            }

            var eventPageOption = this.EventCollection.EventPages.Where(eventPages => eventPages.HasCondition() && eventPages.CanRun()).FirstOrDefault();
            EventPage specificEventPage = null;

            //If an event page was passed in, that means either we are trying to jump over to that page, or we have finished our current running pages and want to see if we can run something else.
            if (!string.IsNullOrEmpty(eventPageName))
            {
                specificEventPage = this.EventCollection.EventPages.Where(eventPages => ((eventPages.HasCondition() && eventPages.CanRun()) || !eventPages.HasCondition()) && eventPages.Name == eventPageName).FirstOrDefault();
            }

            if (specificEventPage != null)
            {
                currentEventPage = specificEventPage;
            }
            else if (eventPageOption != null)
            {
                currentEventPage = eventPageOption;
            }
            else
            {
                currentEventPage = defaultEventPage;
            }

            currentEventPageName = currentEventPage.Name;
        }
    }

    private bool ShouldRunEventHere(BaseEvent eventToRun)
    {
        var runHere = false;

        if (eventToRun is ScriptJumpEvent)
        {
            runHere = true;
        }

        return runHere;
    }

    /// <summary>
    /// Auto-run fires once, when the accumulated delay reaches 0.1 seconds. While a chain runs,
    /// movement is denied again whenever the player regains it.
    /// </summary>
    private void Update()
    {
        if (!sceneLoadEventsRun)
        {
            if (delayBeforeAutoRun < 0.1f)
            {
                delayBeforeAutoRun += Time.deltaTime;
            }
            else
            {
                RunEvents(ExecutionTrigger.AutoRun);
                sceneLoadEventsRun = true;
            }
        }

        if (IsExecuting)
        {
            if (player.CanMove || player.CanJump)
            {
                player.DenyMovement(true);
            }
        }
    }
}
