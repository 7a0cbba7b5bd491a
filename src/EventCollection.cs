/*
 * Asset holding a list of event pages. OnEnable replaces a null list with an empty one so callers
 * can iterate it without a check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "NewEventCollection", menuName = "EventCollection")]
public class EventCollection : ScriptableObject
{
    [SerializeField]
    public List<EventPage> EventPages;

    public void OnEnable()
    {
        if (EventPages == null)
        {
            EventPages = new List<EventPage>();
        }
    }
}
