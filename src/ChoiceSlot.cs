/*
 * One button in the choice list: it shows its choice's text, passes a click on to ChoiceManager,
 * and when selected moves the list's scrollbar so the slot stays in view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChoiceSlot : MonoBehaviour, ISelectHandler
{
    [SerializeField] private ChoiceManager choiceManager;
    private Scrollbar choiceScrollbar;
    [SerializeField] private GameObject choiceScrollbarObject;
    [SerializeField] private Text choiceText;
    private int choiceIndex;
    protected Choice BackingChoice;
    private int totalChoices;

    private void Awake()
    {
        this.choiceScrollbar = choiceScrollbarObject.GetComponent<Scrollbar>();
    }

    public void SelectChoice()
    {
        choiceManager.ChoiceSelected(BackingChoice);
    }

    public void Setup(Choice choice, int choiceIndex, int totalChoices)
    {
        BackingChoice = choice;
        this.choiceIndex = choiceIndex;
        this.totalChoices = totalChoices;

        if (BackingChoice != null)
        {
            choiceText.text = choice.Text;
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        // The first slot pins the bar to 1 and the last to 0; middle slots map linearly, e.g.
        // index 2 of 5 gives 1 - 2/5 = 0.6.
        if (choiceIndex == 0)
        {
            choiceScrollbar.value = 1;
        }
        else if (choiceIndex == totalChoices - 1)
        {
            choiceScrollbar.value = 0;
        }
        else
        {
            choiceScrollbar.value = 1 - ((float)choiceIndex / totalChoices);
        }
    }
}
