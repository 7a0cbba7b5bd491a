/*
 * Adds or removes Quantity of Item in the inventory and unequips the item if removal left none. It
 * then either shows the item-obtained screen or completes at once.
 */
using UnityEngine;
using GameScripts.EventManagers;

/// <summary>
/// When this event is processed the designated item will be added or removed from the user's inventory.
/// </summary>
public class ItemManipulationEvent : BaseEvent {
    [SerializeField] public Item Item;

    [SerializeField] public ItemManipulationOperation ItemManipulationOperation;

    [SerializeField] public int Quantity;

    [SerializeField] public bool ShowItemObtained = true;

    public override string EventType => "Item Manipulation";

    public override void ProcessEvent() {
        DataManager dataManager = DataManager.Instance;
        switch (ItemManipulationOperation) {
            case ItemManipulationOperation.Add:
                dataManager.InventoryData.Add(Item, this.Quantity);
                break;
            case ItemManipulationOperation.Remove:
                dataManager.InventoryData.Remove(this.Item, this.Quantity);
                
                // Unequips only when the item is gone from the inventory and the player is holding
                // it; a partial removal keeps it equipped.
                if (DataManager.Instance.InventoryData.GetExistingItem(this.Item) == null && DataManager.Instance.PlayerData.IsHoldingItem(this.Item)) {
                    DataManager.Instance.PlayerData.CurrentEquippedItem = null;
                }
                
                break;
        }

        // When the screen is shown, CompleteEvent is not called here. The screen is shown for
        // removals too.
        if (ShowItemObtained == true) {
            FindObjectOfType<GeneralMessageManager>().DisplayItemObtainedScreen(this);
        } else {
            CompleteEvent();
        }
    }
}
