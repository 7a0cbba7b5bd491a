/*
 * Manages on-screen touch controls on one canvas group, which stays hidden and non-interactive
 * until RefreshControls swaps between a movement set and an event set. Update also restores the UI
 * selection to the last selected object whenever the selection becomes null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OSCManager : MonoBehaviour
{
    public float CanvasAlpha = 0.5f;
    public GameObject ButtonCancel;
    public GameObject ButtonConfirm;
    public GameObject ButtonInteract;
    public GameObject ButtonJump;
    public GameObject ButtonMenu;
    public GameObject ButtonRun;
    public GameObject DPad;
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static OSCManager Instance;

    [SerializeField]
    private Canvas oscCanvas;

    [SerializeField]
    private CanvasGroup oscCanvasGroup;

    private Image runButtonImage;

    private GameObject currentlySelectedInGameMenuItem;

    private bool runEnabled;

    /// <summary>
    /// Read by RefreshControls; a change takes effect only at the next RefreshControls call.
    /// </summary>
    public bool ShowingCGEvent;

    public bool ShowEventControls { get; private set; }

    public bool RunEnabled
    {
        get
        {
            return runEnabled;
        }
        set
        {
            runEnabled = value;
            ToggleRunButton();
        }
    }

    private void Awake()
    {
        Instance = this;

        oscCanvasGroup.alpha = 0f;
        oscCanvasGroup.interactable = false;
        oscCanvasGroup.blocksRaycasts = false;
    }

    public void ChangeCanvasLayer(int newLayer)
    {
        oscCanvas.sortingOrder = newLayer;
    }

    /// <summary>
    /// Only alpha changes; interactable and blocksRaycasts keep their last values.
    /// </summary>
    public void HideAllControls()
    {
        oscCanvasGroup.alpha = 0f;
    }

    private void RebuildReferences()
    {
        oscCanvas = GetComponentInChildren<Canvas>();
        oscCanvasGroup = GetComponentInChildren<CanvasGroup>();
    }

    /// <summary>
    /// Shows the event set (confirm, cancel) while events or menus run, else the movement set; a CG
    /// event shows the confirm button alone.
    /// </summary>
    public void RefreshControls(bool showEventControls)
    {
        ShowEventControls = showEventControls;

        // Every call makes the group visible and interactive again, which reverses
        // HideAllControls.
        oscCanvasGroup.alpha = CanvasAlpha;
        oscCanvasGroup.interactable = true;
        oscCanvasGroup.blocksRaycasts = true;

        // Example: event controls with ShowingCGEvent false show Confirm and Cancel; with
        // ShowingCGEvent true, Confirm shows alone whatever the argument.
        var showMovementControls = !showEventControls && !ShowingCGEvent;
        DPad.SetActive(showMovementControls);
        ButtonJump.SetActive(showMovementControls);
        ButtonRun.SetActive(showMovementControls);
        ButtonInteract.SetActive(showMovementControls);
        ButtonMenu.SetActive(showMovementControls);
        ButtonConfirm.SetActive(showEventControls || ShowingCGEvent);
        ButtonCancel.SetActive(showEventControls && !ShowingCGEvent);
    }

    public void ToggleRun()
    {
    }

    private void ToggleRunButton()
    {
    }

    /// <summary>
    /// Setting the selection to null elsewhere lasts only until this runs, unless another object
    /// was selected in between; a destroyed remembered object compares equal to null and is not
    /// restored.
    /// </summary>
    private void Update()
    {
        if (EventSystem.current?.currentSelectedGameObject != null)
            if (EventSystem.current?.currentSelectedGameObject != currentlySelectedInGameMenuItem)
            {
                currentlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;
            }

        if (currentlySelectedInGameMenuItem != null)
            if (EventSystem.current?.currentSelectedGameObject == null)
                EventSystem.current?.SetSelectedGameObject(currentlySelectedInGameMenuItem);
    }
}
