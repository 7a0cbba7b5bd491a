/*
 * Applies an arithmetic change to one integer variable in a named data structure from DataManager,
 * or in the system structure when the name is "System". ValidateData picks the structure and
 * throws when a named one is missing. ProcessEvent then reads the current value, computes the new
 * one and writes it back, creating the entry if needed.
 */
using System;
using UnityEngine;

/// <summary>
/// Changes a variable's value in a data structure
/// </summary>
[Serializable]
public class VariableEvent : BaseEvent
{
    [SerializeField]
    public VariableOperation Operation;

    [SerializeField]
    public int Value;

    [SerializeField]
    public string VariableDataStructure;

    [SerializeField]
    public string VariableName;

    /// <summary>
    /// Set by ValidateData on each run and read by ProcessEvent straight after, so it holds nothing
    /// meaningful before ValidateData runs.
    /// </summary>
    private PersistedDataStructure dataStructure;

    public override string EventType => "Variable";

    public override void ProcessEvent()
    {
        if (ValidateData())
        {
            // A variable that is not yet present starts at 0. For example, Add 5 on a missing key
            // stores 5, and Multiply on a missing key stores 0.
            int finalValue = dataStructure.ContainsKey(VariableName) ? dataStructure[VariableName] : 0;

            switch (Operation)
            {
                case VariableOperation.Add:
                    finalValue += Value;
                    break;
                case VariableOperation.Subtract:
                    finalValue -= Value;
                    break;
                case VariableOperation.Multiply:
                    finalValue *= Value;
                    break;
                case VariableOperation.Divide:
                    finalValue /= Value;
                    break;
                case VariableOperation.Set:
                    finalValue = Value;
                    break;
                // Clear removes the key and skips the write below, so the variable is left absent
                // rather than set to 0.
                case VariableOperation.Clear:
                    dataStructure.Remove(VariableName);
                    break;
            }

            if (Operation != VariableOperation.Clear)
            {
                if (dataStructure.ContainsKey(VariableName))
                {
                    dataStructure[VariableName] = finalValue;
                }
                else
                {
                    dataStructure.Add(VariableName, finalValue);
                }
            }
        }

        CompleteEvent();
    }

    private bool ValidateData()
    {
        // Returns true whenever it returns; a missing structure throws instead.
        bool valid = true;

        if (VariableDataStructure != "System")
        {
            dataStructure = DataManager.Instance.DataStructures.FindByName(VariableDataStructure);
            if (dataStructure == null)
            {
                throw new Exception("Variable event references a data structure that doesn't exist: " + VariableDataStructure);
            }
        }
        else if (VariableDataStructure == "System")
        {
            dataStructure = DataManager.Instance.SystemDataStructure;
        }

        return valid;
    }
}
