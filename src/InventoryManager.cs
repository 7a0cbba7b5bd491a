/*
 * Runs the in-game inventory menu. DisplayItemsScreen builds one slot per item in DataManager's
 * InventoryData, and a picked slot calls ItemSelected. The options screen then offers use, hold or
 * put away, and drop for that item. Every exit through ReturnToMainMenu hides both screens,
 * destroys the slots and disables Cancel, then hands control to MenuManager; otherwise Cancel
 * steps back one screen at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[RequireComponent(typeof(MenuManager))]
public class InventoryManager : MonoBehaviour
{
    [SerializeField] private GameObject blankInventorySlot;
    private GameObject currentlySelectedItemObject;
    [SerializeField] private GameObject dropOptionButton;
    [SerializeField] private GameObject holdOptionButton;
    [SerializeField] private GameObject inventoryItemsList;
    [SerializeField] private Text itemDescriptionText;
    [SerializeField] private GameObject itemImage;
    [SerializeField] private Text itemNameText;
    [SerializeField] private GameObject itemOptionsScreen;
    [SerializeField] private GameObject itemsScreen;

    [SerializeField] private GameObject useItemButton;

    /// <summary>
    /// Run instead of dropping when the selected item has DenyDrop set.
    /// </summary>
    public EventCollection CannotDropItemEventCollection;
    public EventCollection CannotUseItemEventCollection;

    /// <summary>
    /// Set by ItemSelected; the option handlers below read it and assume a slot was picked first.
    /// </summary>
    private Item currentlySelectedItem;
    private InputActions inputActions;
    private EventManager itemEventManager;
    private MenuManager menuManager;

    [SerializeField]
    private string noItemsMessage;

    private DataManager dataManager => DataManager.Instance;

    private bool isItemOptionsScreenShowing => itemOptionsScreen.activeInHierarchy;

    private bool isItemsScreenShowing => itemsScreen.activeInHierarchy;

    private void Awake()
    {
        // One Cancel subscription lasts the component's lifetime; the actions are enabled and
        // disabled as screens open and close.
        inputActions = new InputActions();
        inputActions.UI.Cancel.performed += Cancel_performed;

        // EventManager is fetched from this GameObject but, unlike MenuManager, is not guaranteed
        // by RequireComponent.
        itemEventManager = GetComponent<EventManager>();
        menuManager = GetComponent<MenuManager>();
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        // The options screen opens over the still-active items screen, so it is checked first and
        // Cancel closes only the top screen.
        if (isItemOptionsScreenShowing)
            ReturnToItemsScreen();
        else if (isItemsScreenShowing) ReturnToMainMenu();
    }

    public void DisplayItemsScreen()
    {
        MakeInventorySlots();
        itemsScreen.SetActive(true);
        inputActions.Enable();

        // Selecting the first slot fires its OnSelect, which fills the name, description and image
        // panel.
        if (inventoryItemsList.transform.childCount > 0)
        {
            itemImage.SetActive(true);
            var firstItem = inventoryItemsList.transform.GetChild(0).gameObject;

            EventSystem.current.SetSelectedGameObject(firstItem);
        }
        else
        {
            itemImage.SetActive(false);
            itemNameText.text = string.Empty;
            itemDescriptionText.text = noItemsMessage;
        }
    }

    private void DisplayItemOptionsScreen()
    {
        if (dataManager.PlayerData.IsHoldingItem(currentlySelectedItem))
            holdOptionButton.GetComponentInChildren<Text>(true).text = "Put Away";
        else
            holdOptionButton.GetComponentInChildren<Text>(true).text = "Hold";

        itemOptionsScreen.SetActive(true);
    }

    public void ItemDrop()
    {
        // Cancel is switched off while the yes/no question is open and switched back on only by
        // the No path.
        inputActions.Disable();
        var yesNoManager = GetComponent<YesNoManager>();

        void yesAction()
        {
            var allowPlayerMovement = true;

            // A locked item runs its refusal events and keeps player movement off on return.
            if (currentlySelectedItem.DenyDrop)
            {
                itemEventManager.EventCollection = CannotDropItemEventCollection;
                itemEventManager.RunEvents(ExecutionTrigger.Interaction);
                allowPlayerMovement = false;
            }
            else
            {
                DataManager.Instance.InventoryData.Remove(currentlySelectedItem);

                // Clears the held item once none is left so the player is not left holding an
                // item that is gone.
                if (DataManager.Instance.InventoryData.GetExistingItem(currentlySelectedItem) == null && dataManager.PlayerData.IsHoldingItem(currentlySelectedItem))
                    dataManager.PlayerData.CurrentEquippedItem = null;
            }

            ReturnToMainMenu(true, true, allowPlayerMovement);
        }

        void noAction()
        {
            EventSystem.current.SetSelectedGameObject(dropOptionButton);
            inputActions.Enable();
        }

        yesNoManager.DisplayQuestion("Are you sure you want to drop this??",
                                    yesAction,
                                   noAction);
    }

    public void ItemHoldOrPutAway()
    {
        // Toggles between holding this item and holding nothing, then exits straight to the game.
        if (dataManager.PlayerData.IsHoldingItem(currentlySelectedItem))
            dataManager.PlayerData.CurrentEquippedItem = null;
        else
            dataManager.PlayerData.CurrentEquippedItem = currentlySelectedItem;

        ReturnToMainMenu(true, true);
    }

    public void ItemUse()
    {
        // Falls back to CannotUseItemEventCollection, so using an item runs events in both cases.
        if (currentlySelectedItem.EventCollection != null)
            itemEventManager.EventCollection = currentlySelectedItem.EventCollection;
        else
            itemEventManager.EventCollection = CannotUseItemEventCollection;

        itemEventManager.RunEvents(ExecutionTrigger.Interaction);

        ReturnToMainMenu(true, true, false);
    }

    public void ItemSelected(Item selectedItem, GameObject selectedItemObject)
    {
        EventSystem.current.SetSelectedGameObject(null);
        currentlySelectedItem = selectedItem;
        currentlySelectedItemObject = selectedItemObject;
        DisplayItemOptionsScreen();

        EventSystem.current.SetSelectedGameObject(useItemButton);
    }

    /// <summary>
    /// Only adds slots, so the list must be empty first; ReturnToMainMenu ensures this by
    /// destroying the old slots.
    /// </summary>
    private void MakeInventorySlots()
    {
        var inventoryData = DataManager.Instance.InventoryData;

        if (inventoryData != null)
            foreach (var item in inventoryData)
            {
                // SetParent keeps the world transform, which changes localScale under a scaled
                // canvas, so the scale is reset to 1 afterwards.
                var newSlot =
                    Instantiate(blankInventorySlot, itemsScreen.transform.position, Quaternion.identity);
                newSlot.transform.SetParent(inventoryItemsList.transform);
                newSlot.transform.localScale = new Vector3(1, 1, 1);
                newSlot.SetActive(true);

                newSlot.GetComponent<InventorySlot>().Setup(item);
            }
    }

    private void OnDisable()
    {
        inputActions.Disable();
    }

    /// <summary>
    /// Input stays enabled while the component is enabled, even with no screen open; Cancel then
    /// does nothing because neither screen is active.
    /// </summary>
    private void OnEnable()
    {
        inputActions.Enable();
    }

    private void ReturnToItemsScreen()
    {
        EventSystem.current.SetSelectedGameObject(null);
        itemOptionsScreen.SetActive(false);
        // Clearing the selection first and then reselecting the slot returns the highlight to the
        // item that was picked.
        EventSystem.current.SetSelectedGameObject(currentlySelectedItemObject);
    }

    /// <summary>
    /// Cancel uses the defaults and goes back to the in-game menu; the item actions pass exitToGame
    /// to close the menu entirely.
    /// </summary>
    private void ReturnToMainMenu(bool quick = false, bool exitToGame = false, bool allowPlayerMovement = true)
    {
        itemsScreen.SetActive(false);
        itemOptionsScreen.SetActive(false);

        foreach (Transform child in inventoryItemsList.transform)
            Destroy(child.gameObject);

        inputActions.Disable();

        if (exitToGame)
            menuManager.ReturnToGame(quick, allowPlayerMovement);
        else
            menuManager.ReturnToInGameMenu();
    }
}
