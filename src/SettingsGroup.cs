/*
 * One row of a settings menu, linked to the rows above and below. It remembers which of its
 * buttons was last chosen, so vertical navigation from a neighbouring row lands on that button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsGroup : MonoBehaviour
{
    [SerializeField] public SettingsGroup NextGroup;
    [SerializeField] public SettingsGroup PreviousGroup;
    [SerializeField] Button defaultSelection;
    Button currentSelection;
    public Button CurrentSelection {
        get
        {
            // Until a button has been chosen, the inspector's default is returned.
            Button selection = currentSelection;

            if (selection == null)
            {
                selection = defaultSelection;
            }

            return selection;
        }
        set
        {
            currentSelection = value;
        }
    }
}
