/*
 * Holds the game's persistent state in one instance that survives scene loads, and moves that
 * state between the live scene and SaveData snapshots. PrepareSaveData reads the player, the sound
 * channels, the camera bounds and the parallax layers into a SaveData for a slot. LoadSaveData
 * fades to the saved scene and hooks sceneLoaded; that handler resets everything, copies the saved
 * structures back, rebuilds player, sound and parallax state, and then unhooks itself.
 * RebuildReferences has to run after each scene change, because the camera updater and the
 * parallax root are looked up in the current scene. System settings are read once in Awake and
 * written back on quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DataManager : MonoBehaviour
{
    private CameraBoundaryUpdater cameraBoundaryUpdater;
    public float CurrentDayNightState;
    public PersistedDataStructures DataStructures;
    public EventTrackingStructure EventTrackingStructure;
    /// <summary>
    /// Set only by the first instance to finish Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static DataManager Instance;
    public InventoryDataStructure InventoryData;
    /// <summary>
    /// Kept from LoadSaveData until the sceneLoaded handler has applied it.
    /// </summary>
    private SaveData loadedSaveData;
    public ObjectStateDataStructure ObjectStateDataStructure;
    /// <summary>
    /// Root object named ParallaxBackgrounds in the current scene; its children are the
    /// instantiated background prefabs.
    /// </summary>
    private GameObject parallaxBGs;
    public PlayerDataStructure PlayerData;
    public SystemDataStructure SystemDataStructure;

    private Player player
    {
        get
        {
            return Player.Instance;
        }
    }

    /// <summary>
    /// The first instance survives scene loads and builds empty structures, with one
    /// FileDataStructure as the only entry in DataStructures. Instance is assigned last, after
    /// ResetData and RebuildReferences.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            DataStructures = new PersistedDataStructures();
            PlayerData = new PlayerDataStructure();
            EventTrackingStructure = new EventTrackingStructure();
            ObjectStateDataStructure = new ObjectStateDataStructure();
            InventoryData = new InventoryDataStructure();
            DataStructures.Add(new FileDataStructure());
            SystemDataStructure = FileOperations.FetchSystemData();
            ResetData();
            RebuildReferences();

            Instance = this;
        }
        else
        {
            if (Instance != this)
                Destroy(gameObject);
        }
    }

    /// <summary>
    /// Any number other than 1 or 2 gives an empty string.
    /// </summary>
    public string DetermineChapterName(int chapterNumber)
    {
        var chapterName = string.Empty;

        switch (chapterNumber)
        {
            case 1:
                chapterName = "Chapter 1 : A Knighting Ceremony";
                break;
            case 2:
                chapterName = "Chapter 2 : Search For Ingredients";
                break;
        }

        return chapterName;
    }

    /// <summary>
    /// A null save is ignored. The handler is added before the load starts, so it is in place when
    /// the target scene finishes loading. Because the handler removes itself, each call restores
    /// the save once.
    /// </summary>
    public void LoadSaveData(SaveData loadedData)
    {
        if (loadedData != null)
        {
            loadedSaveData = loadedData;
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
            var transitionManager = FindObjectOfType<TransitionManager>();

            SoundManager.Instance.StopMusic(true);
            transitionManager.LoadLevel(loadedData.CurrentSceneName, ScreenTransitionType.Fade);
        }
    }

    private void OnApplicationQuit()
    {
        FileOperations.SaveSystemData(SystemDataStructure);
    }

    /// <summary>
    /// Captures the live state into a new SaveData for the slot. The structures are assigned by
    /// reference, so the snapshot shares instances with this manager. Inventory is flattened into a
    /// name-to-quantity dictionary, and Add throws if two items share a name. Only the equipped
    /// item's name is stored, and it is empty when nothing is equipped.
    /// </summary>
    public SaveData PrepareSaveData(int slot)
    {
        // Refreshes the scene lookups in case the scene changed since the last call.
        RebuildReferences();
        PlayerData.CurrentPlayerFacingDirection = player.FacingDirection;
        PlayerData.CurrentPlayerPosX = player.transform.position.x;
        PlayerData.CurrentPlayerPosY = player.transform.position.y;
        PlayerData.CurrentEquippedItemSerialized = PlayerData.CurrentEquippedItem?.Name ?? string.Empty;

        var inventoryDictionary = new Dictionary<string, int>();
        foreach (var item in InventoryData)
        {
            inventoryDictionary.Add(item.Name, item.Quantity);
        }

        var soundManager = SoundManager.Instance;

        // A channel with no clip saves a null sound name, which SetSounds later treats as a
        // stopped channel.
        var saveData = new SaveData
        {
            CurrentAmbient1Sound = soundManager.ambient1Source.clip?.name,
            CurrentAmbient1Volume = soundManager.ambient1Source.volume,

            CurrentAmbient2Sound = soundManager.ambient2Source.clip?.name,
            CurrentAmbient2Volume = soundManager.ambient2Source.volume,

            CurrentAmbient3Sound = soundManager.ambient3Source.clip?.name,
            CurrentAmbient3Volume = soundManager.ambient3Source.volume,

            CurrentBGMusic = soundManager.musicSource.clip?.name,
            CurrentBGMusicVolume = soundManager.musicSource.volume,

            CurrentDayNightState = CurrentDayNightState,
            CurrentGridName = cameraBoundaryUpdater.GridName,
            CurrentMapName = cameraBoundaryUpdater.TilemapName,
            CurrentSceneName = SceneManager.GetActiveScene().name,
            DataStructures = DataStructures,
            EventTrackingStructure = EventTrackingStructure,
            InventoryData = inventoryDictionary,
            ObjectStateDataStructure = ObjectStateDataStructure,
            PlayerData = PlayerData,
            SaveDateTime = DateTime.Now,
            SaveSlot = slot
        };

        saveData.CurrentParallaxBGs = new System.Collections.Generic.List<ParallaxState>();

        // Each tracked background's layer list is cleared and refilled from the scene, so these
        // ParallaxState objects are edited in place. A background with no matching child under the
        // parallax root is left out of the save.
        foreach (var parallaxState in cameraBoundaryUpdater.CurrentParallaxBGs)
        {
            parallaxState.ParallaxLayerStates.Clear();

            //The name of the prefab object will have (Clone) in it, where the actual name may not.
            var parallaxGameObject = parallaxBGs.transform.Find(parallaxState.ParallaxObjectName + "(Clone)");

            if (parallaxGameObject == null)
            {
                parallaxGameObject = parallaxBGs.transform.Find(parallaxState.ParallaxObjectName);
            }

            if (parallaxGameObject != null)
            {
                // One ParallaxLayerState is made per child layer and named after the child, so the
                // restore can find the layer again with Find.
                foreach (Transform layer in parallaxGameObject.transform)
                {
                    var parallaxEffect = layer.gameObject.GetComponent<ParallaxEffect>();
                    var parallaxLayerStucture = new ParallaxLayerState
                    {
                        LayerName = layer.gameObject.name,
                        CurrentPosition = parallaxEffect.CurrentPosition,
                        StartPosition = parallaxEffect.StartPosition
                    };

                    parallaxState.ParallaxLayerStates.Add(parallaxLayerStucture);
                }

                saveData.CurrentParallaxBGs.Add(parallaxState);
            }
        }

        return saveData;
    }

    /// <summary>
    /// Both are scene lookups and go stale after a scene change.
    /// </summary>
    public void RebuildReferences()
    {
        cameraBoundaryUpdater = FindObjectOfType<CameraBoundaryUpdater>();
        parallaxBGs = GameObject.Find("ParallaxBackgrounds");
    }

    /// <summary>
    /// Empties every structure in place except PlayerData, which is replaced with a fresh instance.
    /// </summary>
    public void ResetData()
    {
        ObjectStateDataStructure.Clear();
        DataStructures.ForEach(structure => structure.Initialize());
        EventTrackingStructure.Initialize();        
        InventoryData.Clear();
        PlayerData = new PlayerDataStructure();
    }

    /// <summary>
    /// Order matters here. ResetData empties the current inventory before it is refilled below, and
    /// RebuildReferences must find the new scene's camera updater and parallax root before they are
    /// used. The other structures are replaced outright by the saved instances.
    /// </summary>
    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode sceneLoadMode)
    {
        ResetData();
        RebuildReferences();
        SetSounds();

        CurrentDayNightState = loadedSaveData.CurrentDayNightState;
        ObjectStateDataStructure = loadedSaveData.ObjectStateDataStructure;
        DataStructures = loadedSaveData.DataStructures;
        EventTrackingStructure = loadedSaveData.EventTrackingStructure;
        PlayerData = loadedSaveData.PlayerData;

        // Each saved name is loaded as an Item asset from Resources/Items. The equipped item is
        // matched by exact name, because only its name was saved.
        foreach (var item in loadedSaveData.InventoryData)
        {
            var foundItem = Resources.Load<Item>($"Items/{item.Key}");
            InventoryData.Add(foundItem, item.Value);

            if (foundItem.Name.Equals(PlayerData.CurrentEquippedItemSerialized, StringComparison.InvariantCulture))
            {
                PlayerData.CurrentEquippedItem = foundItem;
            }
        }

        player.FacingDirection = PlayerData.CurrentPlayerFacingDirection;
        // Only x and y are saved; z keeps the value the player has in the loaded scene.
        player.transform.position = new Vector3(PlayerData.CurrentPlayerPosX, PlayerData.CurrentPlayerPosY, player.transform.position.z);
        player.PlayerStateMachine.Initialize(player.IdleState);
        player.Animator.SetFloat("direction", 1);

        cameraBoundaryUpdater.CurrentParallaxBGs = loadedSaveData.CurrentParallaxBGs;
        cameraBoundaryUpdater.TilemapName = loadedSaveData.CurrentMapName;
        cameraBoundaryUpdater.UpdateCameraBounds(loadedSaveData.CurrentMapName, loadedSaveData.CurrentGridName);

        //Destroy any parallax layers currently there
        while (parallaxBGs.transform.childCount > 0)
        {
            // DestroyImmediate is needed here. Destroy is deferred to the end of the frame, so
            // childCount would never drop and the loop would not end.
            DestroyImmediate(parallaxBGs.transform.GetChild(0).gameObject);
        }

        // Each saved background prefab is loaded by name from Resources/Prefabs/Backgrounds,
        // placed at the parallax root and parented to it. Each saved layer is then found by its
        // child name and given its saved start and current positions.
        if (loadedSaveData.CurrentParallaxBGs.Count > 0)
        {
            foreach (var parallaxState in loadedSaveData.CurrentParallaxBGs)
            {
                var prefabGameObject = (GameObject)Instantiate(Resources.Load($"Prefabs/Backgrounds/{parallaxState.ParallaxObjectName}"), parallaxBGs.transform.position, Quaternion.identity);
                prefabGameObject.transform.SetParent(parallaxBGs.transform);
                foreach (ParallaxLayerState layerState in parallaxState.ParallaxLayerStates)
                {
                    var parallaxEffect = prefabGameObject.transform.Find(layerState.LayerName).GetComponent<ParallaxEffect>();
                    parallaxEffect.enabled = false;
                    parallaxEffect.StartPosition = layerState.StartPosition;
                    parallaxEffect.CurrentPosition = layerState.CurrentPosition;
                    parallaxEffect.enabled = true;
                }
            }
        }

        // Play time starts counting only after the restore. The handler then unhooks, so later
        // scene loads do not apply this save again.
        FindObjectOfType<PlayTimeManager>().StartTimer();
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Each of the four channels is restarted with its saved clip and volume, or stopped when the
    /// saved name is null or empty. Music clips come from Resources/Sound/Music, and the ambient
    /// clips for channels 1 to 3 come from Sound/Ambience.
    /// </summary>
    private void SetSounds()
    {
        if (!string.IsNullOrEmpty(loadedSaveData.CurrentBGMusic))
        {
            SoundManager.Instance.ChangeMusic(Resources.Load<AudioClip>($"Sound/Music/{loadedSaveData.CurrentBGMusic}"), loadedSaveData.CurrentBGMusicVolume);
        }
        else
        {
            SoundManager.Instance.StopMusic(false);
        }

        if (!string.IsNullOrEmpty(loadedSaveData.CurrentAmbient1Sound))
        {
            SoundManager.Instance.ChangeAmbientMusic(Resources.Load<AudioClip>($"Sound/Ambience/{loadedSaveData.CurrentAmbient1Sound}"), 1, loadedSaveData.CurrentAmbient1Volume);
        }
        else
        {
            SoundManager.Instance.StopAmbientMusic(1);
        }

        if (!string.IsNullOrEmpty(loadedSaveData.CurrentAmbient2Sound))
        {
            SoundManager.Instance.ChangeAmbientMusic(Resources.Load<AudioClip>($"Sound/Ambience/{loadedSaveData.CurrentAmbient2Sound}"), 2, loadedSaveData.CurrentAmbient2Volume);
        }
        else
        {
            SoundManager.Instance.StopAmbientMusic(2);
        }

        if (!string.IsNullOrEmpty(loadedSaveData.CurrentAmbient3Sound))
        {
            SoundManager.Instance.ChangeAmbientMusic(Resources.Load<AudioClip>($"Sound/Ambience/{loadedSaveData.CurrentAmbient3Sound}"), 3, loadedSaveData.CurrentAmbient3Volume);
        }
        else
        {
            SoundManager.Instance.StopAmbientMusic(3);
        }
    }
}
