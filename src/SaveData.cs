/*
 * Serializable snapshot of one save slot, built by DataManager.PrepareSaveData and applied after
 * the saved scene loads. Sound fields hold clip names, and a null or empty name means that channel
 * is stopped on load. Inventory is kept as item name to quantity, and the screenshot starts out
 * null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveData
{
    public string CurrentAmbient1Sound;
    public float CurrentAmbient1Volume;

    public string CurrentAmbient2Sound;
    public float CurrentAmbient2Volume;

    public string CurrentAmbient3Sound;
    public float CurrentAmbient3Volume;

    public string CurrentBGMusic;
    public float CurrentBGMusicVolume;

    public float CurrentDayNightState;
    public string CurrentGridName;
    public string CurrentMapName;

    public List<ParallaxState> CurrentParallaxBGs;

    public string CurrentSceneName;
    public PersistedDataStructures DataStructures;
    public EventTrackingStructure EventTrackingStructure;
    public Dictionary<string, int> InventoryData;
    public ObjectStateDataStructure ObjectStateDataStructure;
    public PlayerDataStructure PlayerData;
    public byte[] SaveScreenshot;
    public int SaveSlot;
    public DateTime SaveDateTime;

    public SaveData()
    {
        InventoryData = new Dictionary<string, int>();
        SaveScreenshot = null;
    }
}
