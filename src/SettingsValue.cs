/*
 * A settings button that writes its fixed integer to a global settings key as soon as it is
 * selected, with no click needed. It then records itself as its group's choice. It also wires
 * explicit navigation: left and right go to the set neighbour buttons, up and down go to the
 * adjacent groups' current selections. Update colours the group's chosen button yellow and the
 * rest white.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsValue : MonoBehaviour, ISelectHandler
{
    private Button button;
    [SerializeField] string SettingsKey;
    [SerializeField] int ValueToSet;
    [SerializeField] Button previousButton;
    [SerializeField] Button nextButton;
    SettingsGroup settingGroup;
    Text text;

    public void Awake()
    {
        button = GetComponent<Button>();
        settingGroup = GetComponentInParent<SettingsGroup>();
        text = GetComponentInChildren<Text>();
        SetNavigation();
    }

    public void OnSelect(BaseEventData eventData)
    {
        var globalData = DataManager.Instance.SystemDataStructure;

        if (!globalData.ContainsKey(SettingsKey))
        {
            // Adds the key the first time and overwrites it afterwards.
            globalData.Add(SettingsKey, ValueToSet);
        }
        else
        {
            globalData[SettingsKey] = ValueToSet;
        }

        settingGroup.CurrentSelection = button;
        // Rebuilt because the neighbouring groups' selections may have changed since Awake; only
        // this button's links are refreshed.
        SetNavigation();
    }

    private void SetNavigation()
    {
        var buttonSetting = button.navigation;
        buttonSetting.mode = Navigation.Mode.Explicit;
        buttonSetting.selectOnLeft = previousButton;
        buttonSetting.selectOnRight = nextButton;

        // The null-conditional leaves up or down empty for the first and last group.
        buttonSetting.selectOnUp = settingGroup.PreviousGroup?.CurrentSelection;
        buttonSetting.selectOnDown = settingGroup.NextGroup?.CurrentSelection;

        button.navigation = buttonSetting;
    }

    private void Update()
    {
        if (settingGroup.CurrentSelection == button)
        {
            text.color = Color.yellow;
        }
        else
        {
            text.color = Color.white;
        }
    }
}
