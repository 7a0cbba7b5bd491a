/*
 * Groups item, play-time and variable conditions and reports whether all of them hold. IsSatisfied
 * checks the three lists in that order and stops at the first list that fails. Within each list,
 * the first failing condition ends the scan. Conditions whose IsEmpty returns true are skipped
 * rather than treated as failures. OnEnable replaces null lists with empty ones, so the count and
 * evaluation methods can iterate them without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grouped collection of several event conditions
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "NewConditionCollection", menuName = "Conditions")]
public class Conditions : ScriptableObject
{
    [SerializeField]
    public List<ItemEventCondition> ItemConditions;

    [SerializeField]
    public List<PlayTimeEventCondition> PlayTimeConditions;

    [SerializeField]
    public List<VariableEventCondition> VariableConditions;

    [HideInInspector]
    public bool IsExpanded { get; set; }

    public bool ItemConditionsExpanded { get; set; }

    public bool PlayTimeConditionsExpanded { get; set; }

    public bool VariableConditionsExpanded { get; set; }

    private bool EvaluateItemConditions()
    {
        // Starts true, so an empty list, or one holding only empty conditions, passes. The value
        // can only turn false through a non-empty condition, which then stops the loop.
        var satisfied = true;

        foreach (var condition in ItemConditions)
        {
            if (!condition.IsEmpty())
            {
                satisfied = condition.Evaluate();
            }
            if (!satisfied)
            {
                break;
            }
        }
        return satisfied;
    }

    private bool EvaluatePlayTimeConditions()
    {
        var satisfied = true;

        foreach (var condition in PlayTimeConditions)
        {
            if (!condition.IsEmpty())
            {
                satisfied = condition.Evaluate();
            }
            if (!satisfied)
            {
                break;
            }
        }
        return satisfied;
    }

    private bool EvaluateVariableConditions()
    {
        var satisfied = true;

        foreach (var condition in VariableConditions)
        {
            if (!condition.IsEmpty())
            {
                satisfied = condition.Evaluate();
            }
            if (!satisfied)
            {
                break;
            }
        }
        return satisfied;
    }

    public bool HasCondition()
    {
        // Counts every entry, including empty ones. A list holding one blank condition still
        // reports true here, while IsSatisfied ignores that condition.
        return ItemConditions.Count > 0 || PlayTimeConditions.Count > 0 || VariableConditions.Count > 0;
    }

    public bool IsSatisfied()
    {
        // Later groups run only while satisfied is still true. For example, if an item check
        // fails, no play-time or variable condition is evaluated.
        var satisfied = EvaluateItemConditions();

        if (satisfied)
        {
            satisfied = EvaluatePlayTimeConditions();
        }

        if (satisfied)
        {
            satisfied = EvaluateVariableConditions();
        }

        return satisfied;
    }

    public void OnEnable()
    {
        if (ItemConditions == null)
        {
            ItemConditions = new List<ItemEventCondition>();
        }

        if (PlayTimeConditions == null)
        {
            PlayTimeConditions = new List<PlayTimeEventCondition>();
        }

        if (VariableConditions == null)
        {
            VariableConditions = new List<VariableEventCondition>();
        }
    }
}
