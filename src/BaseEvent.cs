/*
 * Abstract ScriptableObject base for sequence events. It holds the shared serialized settings,
 * checks optional Conditions before running, and reports back through OnEventComplete and
 * OnPeekNextEvent to whoever subscribed. Subclasses implement ProcessEvent; some call
 * CompleteEvent directly, and others pass themselves to a manager.
 */
using System;
using UnityEngine;

/// <summary>
/// This is the base class of all event types.
/// </summary>
[Serializable]
public abstract class BaseEvent : ScriptableObject{
    [SerializeField]
    public Conditions Conditions;
    [NonSerialized]
    public bool EventForceExecutionRestart;
    [SerializeField]
    public bool ForceExecutionRestart;
    [SerializeField]
    public bool ForceNewInteraction;
    [SerializeField]
    public int Id;
    [SerializeField]
    public string Name;
    [SerializeField] public ExecutionType ExecutionType = ExecutionType.Infinite;
    [SerializeField]
    public bool RunInParallel;
    [SerializeField]
    public abstract string EventType { get; }

    [HideInInspector]
    public EventManager EventManager { get; set; }
    [HideInInspector]
    public string EventObjectName { get; set; }

    public virtual bool IgnoreEvent => false;

    public event EventComplete OnEventComplete;
    public event PeekNextEvent OnPeekNextEvent;

    /// <summary>
    /// With no Conditions object, the event always runs.
    /// </summary>
    public virtual bool CanRun(){
        bool canRun = true;
        if (this.Conditions != null) {
            canRun = this.Conditions.IsSatisfied();
        }
        return canRun;
    }

    public virtual void CompleteEvent(){
        if (OnEventComplete != null) {
            OnEventComplete(this);
        }
    }

    public bool HasCondition(){
        bool conditionExist = false;
        if (this.Conditions != null) {
            conditionExist = Conditions.HasCondition();
        }
        return conditionExist;
    }

    /// <summary>
    /// Returns null when nothing has subscribed.
    /// </summary>
    public BaseEvent PeekNextEvent(){
        if (OnPeekNextEvent != null) {
            return OnPeekNextEvent(this);
        }
        return null;
    }
    
    /// <summary>
    /// When CanRun is false nothing happens, and no completion is raised here.
    /// </summary>
    public void RunEvent(){
        if (CanRun()) {
            ProcessEvent();
        }
    }

    public abstract void ProcessEvent();
}
