/*
 * Shows the settings screen and manages how it closes. Opening it saves the current selection,
 * enables its own Cancel input and highlights the buttons that match the stored text speed and
 * volume. Cancel hides the screen and then returns either to the in-game menu through MenuManager
 * or, when the screen was opened from the title, to the saved selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class SettingsManager : MonoBehaviour
{
    [SerializeField] private CanvasGroup mainMenuCanvasGroup;
    [SerializeField] private GameObject defaultSelectedVolume;
    [SerializeField] private GameObject defaultTextSpeed;
    private GameObject formerlySelectedGameObject;
    [SerializeField] private GameObject settingsScreen;

    private InputActions inputActions;
    private bool isLoadedFromTitle = false;
    private MenuManager menuManager;

    private bool isSettingsScreenShowing => settingsScreen.activeInHierarchy;

    private SystemDataStructure settings => DataManager.Instance.SystemDataStructure;

    private void Awake()
    {
        inputActions = new InputActions();
        inputActions.UI.Cancel.performed += Cancel_performed;

        menuManager = GetComponent<MenuManager>();
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (isSettingsScreenShowing)
        {
            settingsScreen.SetActive(false);
            // From the in-game menu, ReturnToInGameMenu restores that menu's panel, selection and
            // input.
            if (isLoadedFromTitle == false)
            {
                menuManager.ReturnToInGameMenu();
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(formerlySelectedGameObject);
            }

        }
    }

    public void DisplaySettingsScreen(bool loadedFromTitle = false)
    {
        formerlySelectedGameObject = EventSystem.current.currentSelectedGameObject;

        mainMenuCanvasGroup.interactable = true;
        settingsScreen.SetActive(true);
        inputActions.Enable();
        isLoadedFromTitle = loadedFromTitle;

        // Both calls set the selected object, so the volume button, chosen second, is the one left
        // selected.
        SetSelectedButton("GlobalTextSpeed", "Background/TextSpeedButtons/TextSpeed", defaultTextSpeed);
        SetSelectedButton("GlobalVolume", "Background/VolumeButtons/VolumeButton", defaultSelectedVolume);
    }

    private void OnDisable()
    {
        inputActions?.Disable();
    }

    private void OnEnable()
    {
        inputActions?.Enable();
    }

    private void SetSelectedButton(string key, string buttonPath, GameObject defaultSelection)
    {
        // A missing key falls back to the default button.
        if (settings.ContainsKey(key) == false)
        {
            EventSystem.current.SetSelectedGameObject(defaultSelection);
            return;
        }

        // The stored value is appended to the path: GlobalVolume = 3 looks for
        // Background/VolumeButtons/VolumeButton3, and if no such child exists the default is used.
        var currentButton = settingsScreen.transform.Find($"{buttonPath}{settings[key]}");

        if (currentButton != null)
        {
            EventSystem.current.SetSelectedGameObject(currentButton.gameObject);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(defaultSelection);
        }
    }
}
