using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Condition dependent on the current value of a
/// variable in a data structure
/// </summary>
[Serializable]
public class VariableEventCondition : ScriptableObject
{
    [SerializeField]
    public int CompareAgainstValue;

    [SerializeField]
    public VariableComparisonOperation CompareOperation;

    [SerializeField]
    public string FirstVariableDataStructure;

    [SerializeField]
    public string FirstVariableName;

    [SerializeField]
    public string SecondVariableDataStructure;

    [SerializeField]
    public string SecondVariableName;

    public bool EventConditionExpanded;

    [HideInInspector]
    public bool IsExpanded;

    private string BuildErrorDetails(string message)
    {
        StringBuilder result = new StringBuilder();
        result.AppendLine(message);
        result.AppendLine("First Variable Data Structure: " + FirstVariableDataStructure);
        result.AppendLine("First Variable Name: " + FirstVariableName);
        result.AppendLine(string.Format("Comparison Operation: {0}", CompareOperation));
        result.AppendLine("Second Variable Data Structure: " + SecondVariableDataStructure);
        result.AppendLine("Second Variable Name: " + SecondVariableName);

        return result.ToString();
    }

    /// <summary>
    /// Calculates whether the condition is satisfied.
    /// </summary>
    public bool Evaluate()
    {
        var satisfied = false;

        // With no first variable the condition passes.
        if (string.IsNullOrEmpty(FirstVariableDataStructure) &&
            string.IsNullOrEmpty(FirstVariableName))
        {
            satisfied = true;
        }
        else
        {
            int otherValue = CompareAgainstValue;

            // The second variable is used only when both its structure and name are given;
            // otherwise the constant is compared.
            if (!string.IsNullOrEmpty(SecondVariableDataStructure) &&
                !string.IsNullOrEmpty(SecondVariableName))
            {
                otherValue = GetDataFromStructure(SecondVariableDataStructure, SecondVariableName);
            }

            var myValue = GetDataFromStructure(FirstVariableDataStructure, FirstVariableName);

            // if the user defines an event variable, but doesn't assign it a value and
            // is using equals, greater or equal, or less or equal then just set
            // myValue to zero.  This will save them from initializing variables
            // needlessly just to make this condition work
            if (myValue == -999 && otherValue == 0)
            {
                if (CompareOperation == VariableComparisonOperation.Equals ||
                   CompareOperation == VariableComparisonOperation.GreaterThanEqualTo ||
                    CompareOperation == VariableComparisonOperation.LessThanEqualTo)
                {
                    satisfied = true;
                    return satisfied;
                }
            }

            if (CompareOperation == VariableComparisonOperation.Equals)
            {
                satisfied = myValue == otherValue;
            }
            else if (CompareOperation == VariableComparisonOperation.GreaterThan)
            {
                satisfied = myValue > otherValue;
            }
            else if (CompareOperation == VariableComparisonOperation.GreaterThanEqualTo)
            {
                satisfied = myValue >= otherValue;
            }
            else if (CompareOperation == VariableComparisonOperation.LessThan)
            {
                satisfied = myValue < otherValue;
            }
            else if (CompareOperation == VariableComparisonOperation.LessThanEqualTo)
            {
                satisfied = myValue <= otherValue;
            }
            else if (CompareOperation == VariableComparisonOperation.NotEquals)
            {
                satisfied = myValue != otherValue;
            }
        }

        return satisfied;
    }

    /// <summary>
    /// Gets the value for a variable in a data structure
    /// </summary>
    private int GetDataFromStructure(string dataStructureName, string dataVariableName)
    {
        // if they specify a data structure, we will always look for it first as they most often will want to use
        // a user defined structure; "System" is the system structure, as in variable events
        var dataStructure = dataStructureName == "System" ? DataManager.Instance.SystemDataStructure : DataManager.Instance.DataStructures.FindByName(dataStructureName);
        // Sentinel returned when the structure exists but has no such variable.
        int value = -999;

        if (dataStructure == null)
        {
            throw new Exception(BuildErrorDetails("An event condition was specified but the variable data structure could not be found."));
        }

        if (dataStructure.ContainsKey(dataVariableName))
        {
            value = dataStructure[dataVariableName];
        }

        return value;
    }

    /// <summary>
    /// Determines if any data has been specified on this condition
    /// </summary>
    public bool IsEmpty()
    {
        bool isEmpty = false;

        if (string.IsNullOrEmpty(FirstVariableDataStructure) &&
            string.IsNullOrEmpty(FirstVariableName))
        {
            isEmpty = true;
        }

        return isEmpty;
    }
}
