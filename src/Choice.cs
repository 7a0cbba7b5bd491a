/*
 * Holds one selectable option on a choice event: its text, a variable change, a jump target and an
 * optional Conditions asset. CanDisplay and HasCondition pass the question to that asset when one
 * is assigned.
 */
using System;
using UnityEngine;

/// <summary>
/// A user selectable option on a ChoiceEvent
/// </summary>
[Serializable]
public class Choice : ScriptableObject
{
    [SerializeField]
    public Conditions Conditions;

    [SerializeField]
    public bool ForceExecutionRestart;

    [SerializeField]
    public VariableOperation Operation;

    [SerializeField]
    public int ScriptJumpToEventId;

    [SerializeField]
    public string ScriptJumpToEventPage;

    [SerializeField]
    public string Text;

    [SerializeField]
    public int Value;

    [SerializeField]
    public string VariableDataStructure;

    [SerializeField]
    public string VariableName;

    public bool CanDisplay()
    {
        // When no Conditions asset is assigned, the choice is always shown.
        bool canDisplay = true;

        if (Conditions != null)
        {
            canDisplay = Conditions.IsSatisfied();
        }

        return canDisplay;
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
}
