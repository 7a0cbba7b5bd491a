using System.Collections.Generic;
using UnityEngine;
using static Build;
using static Events;

/// <summary>The villagers and objects of GalanorVillage, with the event pages they carry.</summary>
public static class Villagers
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
