/*
 * Runs the save/load slot screen. DisplaySaveLoadScreen fills each slot button from
 * FileOperations.GetAllSaves and opens in save or load mode. SelectSlot then either writes a save,
 * asking for confirmation when the slot is taken, or loads one and returns to the game. Slot
 * buttons map to slot numbers starting at 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[RequireComponent(typeof(MenuManager))]
public class SaveManager : MonoBehaviour
{
    [SerializeField]
    private bool includeScreenshot;

    private InputActions inputActions;

    /// <summary>
    /// Makes Cancel return straight to the game instead of the in-game menu; Cancel clears the flag
    /// after one use.
    /// </summary>
    public bool IsLoadedFromTitle;

    protected bool IsSave;

    [SerializeField]
    private Image loadImage;

    [SerializeField]
    private GameObject loadImageFrame;

    private MenuManager menuManager;

    [SerializeField]
    private GameObject saveLoadScreen;

    [SerializeField]
    private ScreenshotManager screenshotManager;

    [SerializeField]
    private List<GameObject> slotButtons;

    private void Awake()
    {
        inputActions = new InputActions();
        inputActions.UI.Cancel.performed += Cancel_performed;

        menuManager = GetComponent<MenuManager>();
        // Replaces any ScreenshotManager assigned in the Inspector with the one on this
        // GameObject.
        screenshotManager = GetComponent<ScreenshotManager>();
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (IsLoadedFromTitle)
        {
            IsLoadedFromTitle = false;
            ReturnToGame();
        }
        else
            ReturnToMainMenu();
    }

    public void DisplaySaveLoadScreen(bool isSave)
    {
        PopulateFileSlots();

        IsSave = isSave;
        saveLoadScreen.SetActive(true);
        loadImage.sprite = null;
        loadImageFrame.SetActive(true);

        inputActions.Enable();

        // Needs at least one slot button; selecting it also triggers that button's ButtonLoadImage
        // preview.
        EventSystem.current.SetSelectedGameObject(slotButtons[0]);
    }

    private void LoadGame(int slot)
    {
        // When no save comes back, nothing happens and the screen stays open.
        var saveData = FileOperations.FetchSaveData(slot);

        if (saveData != null)
        {
            DataManager.Instance.LoadSaveData(saveData);
            // Loading returns quickly with player movement left off.
            ReturnToGame(true, false);
        }
    }

    private void OnDisable()
    {
        inputActions.Disable();
    }

    private void OnEnable()
    {
        inputActions.Enable();
    }

    private void PopulateFileSlots()
    {
        var saves = FileOperations.GetAllSaves();

        for (var slotIndex = 0; slotIndex <= slotButtons.Count - 1; slotIndex++)
        {
            var slotButton = slotButtons[slotIndex];
            var slotText = slotButton.GetComponentInChildren<Text>(true);
            var slotImage = slotButton.GetComponent<ButtonLoadImage>();

            // Slot index 0 matches SaveSlot 1; SingleOrDefault throws if two saves claim the same
            // slot.
            var save = saves.SingleOrDefault(data => data.SaveSlot == slotIndex + 1);

            // Slots with no save keep whatever text and SaveImage they already had.
            if (save != null)
            {
                if (save.SaveScreenshot != null && save.SaveScreenshot.Length > 0)
                {
                    var screenshotSprite = screenshotManager.ConvertToSprite(save.SaveScreenshot);
                    slotImage.SaveImage = screenshotSprite;
                }
                else
                    slotImage.SaveImage = null;

                // -1 is passed to DetermineChapterName when the File structure or its
                // CurrentChapter key is missing.
                var currentChapter = -1;

                if (save.DataStructures.FindByName("File") != null)
                    if (save.DataStructures.FindByName("File").ContainsKey("CurrentChapter"))
                        currentChapter = save.DataStructures.FindByName("File")["CurrentChapter"];

                // Example: "Slot 2: <chapter>\nPlay time:01:05 - 03-14-2024". Whole days are
                // counted into the hours.
                slotText.text = $"Slot {slotIndex + 1}: {DataManager.Instance.DetermineChapterName(currentChapter)}" +
                                $"\nPlay time:{(int)save.PlayerData.PlayTime.TotalHours:00}:{save.PlayerData.PlayTime:mm} - {save.SaveDateTime:MM-dd-yyyy}";
            }
        }
    }

    private void ReturnToGame(bool quick = true, bool allowMovement = true)
    {
        EventSystem.current.SetSelectedGameObject(null);
        saveLoadScreen.SetActive(false);
        loadImageFrame.SetActive(false);
        inputActions.Disable();

        menuManager.SelectFormerGameObject();
        menuManager.ReturnToGame(quick, allowMovement);
    }

    private void ReturnToMainMenu()
    {
        saveLoadScreen.SetActive(false);
        loadImageFrame.SetActive(false);
        inputActions.Disable();
        menuManager.ReturnToInGameMenu();
    }

    /// <summary>
    /// The file is written and the screen closed inside the screenshot callback, not when this
    /// method returns.
    /// </summary>
    private void SaveGame(int slot)
    {
        try
        {
            StartCoroutine(screenshotManager.TakeScreenshot(image =>
            {
                FileOperations.SaveGame(slot, image);
                ReturnToGame();
            }));
        }
        catch
        {
            throw;
        }
    }

    public void SelectSlot(int slotNumber)
    {
        if (IsSave)
        {
            // An occupied slot asks before overwriting; an empty one is saved at once.
            if (FileOperations.FetchSaveData(slotNumber) != null)
            {
                inputActions.Disable();

                // The focused slot is remembered so that No can put the selection back on it.
                var currentSelectedSlot = EventSystem.current.currentSelectedGameObject;
                EventSystem.current.SetSelectedGameObject(null);

                var yesNoManager = GetComponent<YesNoManager>();

                void yesAction()
                {
                    SaveGame(slotNumber);
                }

                void noAction()
                {
                    EventSystem.current.SetSelectedGameObject(currentSelectedSlot);
                    inputActions.Enable();
                }

                yesNoManager.DisplayQuestion("Are you sure you want to overwrite the existing data?",
                                           yesAction,
                                           noAction);
            }
            else
                SaveGame(slotNumber);
        }
        else
            LoadGame(slotNumber);
    }

    /// <summary>
    /// Start runs after OnEnable, so Cancel stays off until DisplaySaveLoadScreen enables it.
    /// </summary>
    private void Start()
    {
        inputActions.Disable();
    }
}
