/*
 * Reads and writes game saves and shared system settings as BinaryFormatter files under the
 * persistent data path. Slot saves and the system file share one name template, and a slot number
 * or the word system fills its placeholder. GetAllSaves loads every file matching the pattern
 * except the system file. Reads return null for a missing slot file and default settings for a
 * missing system file.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class FileOperations
{
    public static SaveData FetchSaveData(int slot)
    {
        // For example, slot 2 reads gamesave2.dat in the persistent data folder.
        return FetchSaveData(string.Format(GetSaveFileName(), slot));
    }

    public static SaveData FetchSaveData(string saveDataFileName)
    {
        SaveData saveData = null;
        if (File.Exists(saveDataFileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(saveDataFileName, FileMode.Open))
            {
                // The cast throws if the file holds another type.
                saveData = (SaveData)bf.Deserialize(file);
            }
        }

        return saveData;
    }

    public static SystemDataStructure FetchSystemData()
    {
        string systemDataFileName = string.Format(GetSaveFileName(), "system");
        SystemDataStructure systemDataStructure = new SystemDataStructure();

        if (File.Exists(systemDataFileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(systemDataFileName, FileMode.Open))
            {
                systemDataStructure = (SystemDataStructure)bf.Deserialize(file);
            }
        }

        return systemDataStructure;
    }

    public static List<SaveData> GetAllSaves()
    {
        string[] files = Directory.GetFiles(Application.persistentDataPath,
            Constants.SAVE_FILE_PATTERN);
        List<SaveData> returnSaves = new List<SaveData>();
        foreach (var file in files)
        {
            // The system settings file matches the same pattern, so it is filtered out here.
            if (!file.Contains("system"))
            {
                returnSaves.Add(FetchSaveData(file));
            }
        }

        return returnSaves;
    }

    static string GetSaveFileName()
    {
        return Application.persistentDataPath + Constants.SAVE_FILE_NAME;
    }

    public static void SaveGame(int slot, byte[] image)
    {
        // DataManager builds the slot's state, and the screenshot bytes are attached to it.
        // File.Create then overwrites any existing file for that slot.
        var saveData = DataManager.Instance.PrepareSaveData(slot);
        saveData.SaveScreenshot = image;

        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream file = File.Create(string.Format(GetSaveFileName(), slot)))
        {
            bf.Serialize(file, saveData);
        }
    }

    public static void SaveSystemData(SystemDataStructure systemDataStructure)
    {
        string systemDataFileName = string.Format(GetSaveFileName(), "system");
        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream file = File.Create(systemDataFileName))
        {
            bf.Serialize(file, systemDataStructure);
        }
    }
}
