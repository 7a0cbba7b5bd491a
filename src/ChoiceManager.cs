/*
 * Shows a ChoiceEvent's options as ChoiceSlot buttons, fades the canvas in and keeps the first
 * slot selected for navigation. When a slot calls ChoiceSelected, the canvas fades out and the
 * slots are destroyed. The picked choice then either changes an integer in a named persisted data
 * structure or points the event manager at another page and event id. After that the event is
 * completed. RunVariableUpdate uses the structure that ValidateVariableData looked up, so
 * validation must run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using GameScripts.EventManagers;

public class ChoiceManager : MonoBehaviour
{
    [SerializeField] private GameObject blankChoiceSlot;
    [SerializeField] private Canvas choiceCanvas;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private GameObject choicesList;
    [SerializeField] private GameObject choicesScreen;
    /// <summary>
    /// Seconds without any selected object before Update reselects the first slot.
    /// </summary>
    private float noChoiceSelectedTimer = 1f;
    private ChoiceEvent currentChoiceEvent = null;
    private bool isChoiceShowing = false;
    /// <summary>
    /// Filled in by ValidateVariableData as a side effect and read by RunVariableUpdate.
    /// </summary>
    private PersistedDataStructure dataStructure;
    private float currentNoChoiceSelectedTimer;
    /// <summary>
    /// Searches the scene again on every access.
    /// </summary>
    private ConversationManager conversationManager => FindObjectOfType<ConversationManager>();

    public void Close()
    {
        foreach (Transform child in choicesList.transform)
        {
            Destroy(child.gameObject);
        }

        // Destroy only takes effect at the end of the frame, so detaching drops childCount to zero
        // at once; Setup and Update rely on childCount to tell whether slots exist.
        choicesList.transform.DetachChildren();
    }

    public void ChoiceSelected(Choice selectedChoice)
    {
        currentChoiceEvent.EventForceExecutionRestart = selectedChoice.ForceExecutionRestart;

        StartCoroutine(UICommon.FadeCanvasOut(canvasGroup, () =>
        {
            isChoiceShowing = false;
            Close();

            // The variable update wins: a choice carrying both a data structure name and jump data
            // only updates the variable.
            if (ValidateVariableData(selectedChoice))
            {
                RunVariableUpdate(selectedChoice);
            }
            else if (ValidateScriptJumpData(selectedChoice))
            {
                currentChoiceEvent.EventManager.OverrideEventPage = selectedChoice.ScriptJumpToEventPage;
                currentChoiceEvent.EventManager.OverrideNextEventId = selectedChoice.ScriptJumpToEventId;
            }

            // Inside the fade-out callback, so the event completes only after the canvas is hidden
            // and the slots are gone.
            currentChoiceEvent.CompleteEvent();
        }));
    }

    public void DisplayChoice(ChoiceEvent choiceEvent)
    {
        currentChoiceEvent = choiceEvent;

        Setup();

        // If a choice is already visible, the slots are rebuilt without fading in again.
        if (!isChoiceShowing)
        {
            StartCoroutine(UICommon.FadeCanvasIn(canvasGroup, () =>
            {
                isChoiceShowing = true;
            }));
        }
    }

    private void MakeChoiceSlots()
    {
        // Hidden choices still count, and IndexOf gives the position in the full list, so slot
        // indexes can skip numbers and the last visible slot need not be totalChoices - 1.
        var totalChoices = currentChoiceEvent.Choices.Count;

        foreach (var choice in currentChoiceEvent.Choices)
        {
            if (choice.CanDisplay())
            {
                var spawnedSlot = Instantiate(blankChoiceSlot, choicesScreen.transform.position, Quaternion.identity);
                spawnedSlot.transform.SetParent(choicesList.transform);
                // SetParent keeps world scale by default, so local scale is reset to 1 under the
                // scaled canvas.
                spawnedSlot.transform.localScale = new Vector3(1, 1, 1);
                spawnedSlot.SetActive(true);

                var choiceSlot = spawnedSlot.GetComponent<ChoiceSlot>();
                choiceSlot.Setup(choice, currentChoiceEvent.Choices.IndexOf(choice), totalChoices);
            }
        }
    }

    private void ResizeChoiceBox()
    {
        // 50 units per visible choice plus 50 of padding, capped at 400: 3 visible gives 200, 7
        // gives exactly 400, 8 would give 450 and is clamped.
        var newChoiceBoxHeight = (currentChoiceEvent.Choices.Count(choice => choice.CanDisplay()) * 50f) + 50f;

        if (newChoiceBoxHeight > 400f)
        {
            newChoiceBoxHeight = 400f;
        }

        choicesScreen.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newChoiceBoxHeight);
    }
    
    private void RunVariableUpdate(Choice selectedChoice)
    {
        // A missing variable reads as 0, so Add on a new name stores just the choice's value.
        var currentValue = dataStructure.ContainsKey(selectedChoice.VariableName) ? dataStructure[selectedChoice.VariableName] : 0;

        switch (selectedChoice.Operation)
        {
            case VariableOperation.Add:
                currentValue = currentValue + selectedChoice.Value;
                break;
            case VariableOperation.Subtract:
                currentValue = currentValue - selectedChoice.Value;
                break;
            case VariableOperation.Multiply:
                currentValue = currentValue * selectedChoice.Value;
                break;
            case VariableOperation.Divide:
                currentValue = currentValue / selectedChoice.Value;
                break;
            case VariableOperation.Set:
                currentValue = selectedChoice.Value;
                break;
            case VariableOperation.Clear:
                dataStructure.Remove(selectedChoice.VariableName);
                break;
        }

        // Clear has already removed the key; every other operation writes the result back,
        // creating the key if needed.
        if (selectedChoice.Operation != VariableOperation.Clear)
        {
            dataStructure[selectedChoice.VariableName] = currentValue;
        }
    }

    private void SetUIProperties()
    {
        var isConversationCanvasShowing = conversationManager.IsCanvasShowing;
        var rectTransform = choicesScreen.GetComponent<RectTransform>();

        // With a conversation on screen, the choice canvas sorts above it and sits lower (-275);
        // otherwise it uses order 1 at -50.
        if (isConversationCanvasShowing)
        {
            choiceCanvas.sortingOrder = 5;
            rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x, -275f);
        }
        else
        {
            choiceCanvas.sortingOrder = 1;
            rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x, -50f);
        }
    }

    private void Setup()
    {
        SetUIProperties();
        MakeChoiceSlots();

        // With no displayable choice the box keeps its previous size and nothing is selected.
        if (choicesList.transform.childCount > 0)
        {
            ResizeChoiceBox();

            var firstChoiceSlot = choicesList.transform.GetChild(0).gameObject;
            EventSystem.current.SetSelectedGameObject(firstChoiceSlot);
        }
    }

    private void Update()
    {
        //sometimes the choice manager doesn't set the selected object correctly (usually because of executing events)
        //so this keeps it forcibly trying to find the first item, when there is one
        if (isChoiceShowing && EventSystem.current.currentSelectedGameObject == null && choicesList.transform.childCount > 0)
        {
            currentNoChoiceSelectedTimer += Time.deltaTime;

            // With the 1 second timer, reselection is tried about once per second for as long as
            // nothing is selected.
            if (currentNoChoiceSelectedTimer >= noChoiceSelectedTimer)
            {
                currentNoChoiceSelectedTimer = 0;
                EventSystem.current.SetSelectedGameObject(choicesList.transform.GetChild(0).gameObject);
            }
        }
    }

    private bool ValidateScriptJumpData(Choice selectedChoice)
    {
        var isValid = true;

        // Both a page name and an event id other than -1 are needed for a jump.
        if (string.IsNullOrEmpty(selectedChoice.ScriptJumpToEventPage) || selectedChoice.ScriptJumpToEventId == -1)
        {
            isValid = false;
        }

        return isValid;
    }

    private bool ValidateVariableData(Choice selectedChoice)
    {
        var isValid = true;

        // Only an empty name means "no variable"; a null name goes on to the lookup.
        if (selectedChoice.VariableDataStructure == string.Empty)
        {
            isValid = false;
        }
        else
        {

            dataStructure = DataManager.Instance.DataStructures.FindByName(selectedChoice.VariableDataStructure);

            if (dataStructure == null)
            {
                // Thrown inside the fade-out callback, so CompleteEvent is not reached for that
                // selection.
                throw new System.Exception("Choice references a data structure that doesn't exist: " + selectedChoice.VariableDataStructure);
            }
        }

        return isValid;
    }
}
