using System;
using UnityEngine;

/// <summary>
/// Condition based on the amount of time the player has
/// played the game.  You must supply a start time and if you are
/// checking a range you must also supply an end time.
/// </summary>
[Serializable]
public class PlayTimeEventCondition : ScriptableObject
{
    [SerializeField]
    public string StartTime;

    [SerializeField]
    public string EndTime;

    [SerializeField]
    public PlayTimeComparisonOperation ComparisonOperation;

    [HideInInspector]
    public bool IsExpanded;

    /// <summary>
    /// Both bounds are inclusive. TimeSpan.Parse throws on a malformed string, or on an empty
    /// EndTime when Range is used.
    /// </summary>
    public bool Evaluate()
    {
        bool satisfied = false;

        var startTime = TimeSpan.Parse(StartTime);
        if (ComparisonOperation == PlayTimeComparisonOperation.After)
        {
            if (startTime <= DataManager.Instance.PlayerData.PlayTime)
            {
                satisfied = true;
            }
        }
        else if (ComparisonOperation == PlayTimeComparisonOperation.Before)
        {
            if (startTime >= DataManager.Instance.PlayerData.PlayTime)
            {
                satisfied = true;
            }
        }
        else if (ComparisonOperation == PlayTimeComparisonOperation.Range)
        {
            var endTime = TimeSpan.Parse(EndTime);
            if (startTime <= DataManager.Instance.PlayerData.PlayTime &&
                endTime >= DataManager.Instance.PlayerData.PlayTime)
            {
                satisfied = true;
            }
        }

        return satisfied;
    }

    /// <summary>
    /// A blank start time skips the condition.
    /// </summary>
    public bool IsEmpty()
    {
        bool empty = false;

        if (string.IsNullOrEmpty(StartTime))
        {
            empty = true;
        }

        return empty;
    }
}
