/*
 * Runs the in-game menu on a CanvasGroup. Opening the menu freezes the player and fades the canvas
 * in, and isMenuShowing becomes true only when that fade ends. Each sub-screen button (help,
 * items, save/load, settings) hands control to a sibling manager fetched in Start: it turns off
 * this menu's Cancel input, remembers the selected button and hides the menu panel, and
 * ReturnToInGameMenu later restores all three. Cancel closes the quit screen first and otherwise
 * the whole menu, and closing lets the player move again unless the caller says not to.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using GameScripts.EventManagers;

[RequireComponent(typeof(SaveManager), typeof(InventoryManager))]
public class MenuManager : MonoBehaviour
{
    [SerializeField] private AnimationCallback animationCallback;
    [SerializeField] private CanvasGroup canvasGroup;
    /// <summary>
    /// Holds the button that was selected before a sub-screen opened; ReturnToInGameMenu and
    /// SelectFormerGameObject reselect it.
    /// </summary>
    private GameObject formerlySelectedInGameMenuItem;
    [SerializeField] private Animator inGameMenuAnimator;
    [SerializeField] private GameObject inGameMenuScreen;

    private InputActions inputActions;

    [SerializeField] private GameObject itemsButton;
    [SerializeField] private GameObject playTimeScreen;
    [SerializeField] private GameObject quitOptionsScreen;
    [SerializeField] private GameObject returnToTitleButton;

    private HelpManager helpManager;
    private InventoryManager inventoryManager;
    /// <summary>
    /// Becomes true only when a fade-in finishes and false when a hide completes; while it is true,
    /// Update keeps the player frozen.
    /// </summary>
    private bool isMenuShowing = false;
    private OSCManager oscManager => OSCManager.Instance;

    private SaveManager saveManager;
    private SettingsManager settingsManager;

    private bool isQuitShowing => quitOptionsScreen.activeInHierarchy;

    private Player player => Player.Instance;

    private void Awake()
    {
        inputActions = new InputActions();
        // Subscribed once here. While a sub-screen has these actions disabled, Cancel on that
        // screen does not reach this handler.
        inputActions.UI.Cancel.performed += Cancel_performed;
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        // The quit screen is checked first, so Cancel there goes back to the menu instead of
        // closing it.
        if (isQuitShowing)
        {
            HideQuitOptionsScreen();
            return;
        }

        if (isMenuShowing)
            HideMainMenuScreen();
    }

    public void DisplayHelpScreen()
    {
        // This is the hand-off that every sub-screen uses: the menu's input is turned off, the
        // selection is saved and cleared, and the panel hides while the canvas alpha is left
        // unchanged.
        inputActions.Disable();
        formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        helpManager.DisplayMenuHelpScreen();
        inGameMenuScreen.SetActive(false);
    }

    public void DisplayItemsScreen()
    {
        inputActions.Disable();
        formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        inventoryManager.DisplayItemsScreen();
        inGameMenuScreen.SetActive(false);
    }

    public void DisplayLoadScreen()
    {
        // Runs only while the menu is closed. It sets IsLoadedFromTitle and fades the shared
        // canvas in itself.
        if (isMenuShowing) return;

        inputActions.Disable();
        formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;

        saveManager.IsLoadedFromTitle = true;
        inGameMenuScreen.SetActive(false);
        saveManager.DisplaySaveLoadScreen(false);

        canvasGroup.interactable = true;
        StartCoroutine(UICommon.FadeCanvasIn(canvasGroup, () => { isMenuShowing = true; }));
    }

    public void DisplayMenu()
    {
        // The menu refuses to open while the player is frozen or running events. Movement is
        // denied before the showing check, so a repeat call still freezes the player.
        if (player.CanMove == false || player.ExecutingEvents) return;

        player.DenyMovement();
        if (isMenuShowing) return;

        inGameMenuScreen.SetActive(true);
        playTimeScreen.SetActive(true);

        inputActions.Enable();

        // The selection is cleared first, then the items button is selected as the opening choice.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(itemsButton);

        StartCoroutine(UICommon.FadeCanvasIn(canvasGroup, () => { isMenuShowing = true; }));
    }

    public void DisplayQuitOptionsScreen()
    {
        // Input stays enabled here, so Cancel reaches HideQuitOptionsScreen and returns to the
        // menu.
        formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;

        quitOptionsScreen.SetActive(true);
        EventSystem.current.SetSelectedGameObject(returnToTitleButton);
        inGameMenuScreen.SetActive(false);
    }

    public void DisplaySaveLoadScreen(bool isSave)
    {
        inputActions.Disable();
        formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        saveManager.DisplaySaveLoadScreen(isSave);
        inGameMenuScreen.SetActive(false);
    }

    public void DisplaySettingsScreen()
    {
        inputActions.Disable();
        formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        settingsManager.DisplaySettingsScreen();
        inGameMenuScreen.SetActive(false);
    }

    private void HideMainMenuScreen(bool quick = false, bool allowPlayerMovement = true)
    {
        // This is the shared closing work. It runs at once when quick is set and otherwise after
        // the fade-out; with allowPlayerMovement false the player stays frozen.
        Action callback = () =>
        {
            isMenuShowing = false;
            inGameMenuScreen.SetActive(false);
            playTimeScreen.SetActive(false);
            inputActions.Disable();
            if (allowPlayerMovement)
                player?.AllowMovement();
        };

        if (quick)
        {
            callback();
        }
        else
        {
            StartCoroutine(UICommon.FadeCanvasOut(canvasGroup, callback));
        }
    }

    private void HideQuitOptionsScreen()
    {
        quitOptionsScreen.SetActive(false);
        ReturnToInGameMenu();
    }

    private void OnDisable()
    {
        inputActions?.Disable();
    }

    private void OnEnable()
    {
        inputActions?.Enable();
    }

    public void PlayMenuSound1()
    {
    }

    public void PlayMenuSound2()
    {
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ReturnToInGameMenu()
    {
        // The selection is cleared before the panel reactivates; then the remembered button is
        // reselected and Cancel input turns back on.
        EventSystem.current.SetSelectedGameObject(null);
        inGameMenuScreen.SetActive(true);
        EventSystem.current.SetSelectedGameObject(formerlySelectedInGameMenuItem);
        inputActions.Enable();
    }

    public void ReturnToGame(bool quick = false, bool allowPlayerMovement = true)
    {
        HideMainMenuScreen(quick, allowPlayerMovement);
    }

    public void SelectFormerGameObject()
    {
        EventSystem.current.SetSelectedGameObject(formerlySelectedInGameMenuItem);
    }

    private void Start()
    {
        // The attribute does not require HelpManager or SettingsManager, so these two lookups give
        // null when those components are absent.
        helpManager = GetComponent<HelpManager>();
        inventoryManager = GetComponent<InventoryManager>();
        saveManager = GetComponent<SaveManager>();
        settingsManager = GetComponent<SettingsManager>();
    }

    private void Update()
    {
        // Reasserts the freeze on every frame while the menu is open, which undoes anything else
        // that allows movement.
        if (isMenuShowing && player != null && player.CanMove)
            player.DenyMovement();
    }
}
