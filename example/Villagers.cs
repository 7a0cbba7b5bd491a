using UnityEngine;
using static Build;

/// <summary>The villagers and objects of GalanorVillage, with the event pages they carry.</summary>
public static class Villagers
{
    public static void Build()
    {
    }
}
