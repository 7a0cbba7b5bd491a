using System.Collections.Generic;
using UnityEngine;
using static Build;
using static Events;

/// <summary>
/// GalanorVillage's world: sound, map changes, cameras, day and night, world objects and the
/// villagers' own behaviours.
/// </summary>
public static class WorldObjects
{
    public static void RegisterResources()
    {
    }

    public static void Build()
    {
    }

    public static void AddFacts(Dictionary<string, string> facts)
    {
    }
}
