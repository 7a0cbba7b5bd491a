/*
 * Tests whether the player has a required item in a required quantity, either as the equipped item
 * or in the inventory, reading both from DataManager. IsEmpty marks a condition with no item set,
 * so Conditions skips it.
 */
using System;
using UnityEngine;

/// <summary>
/// Condition dependent on the items that a player
/// has in either his/her inventory or as a hand
/// held item
/// </summary>
[Serializable]
public class ItemEventCondition : ScriptableObject
{
    [SerializeField]
    public Item RequiredItem;

    [SerializeField]
    public int RequiredQuantity;

    [SerializeField]
    public ItemLocationRequirement ItemLocation;

    [HideInInspector]
    public bool IsExpanded;

    public bool Evaluate()
    {
        var satisfied = false;

        if (ItemLocation == ItemLocationRequirement.ItemHeldInHand)
        {
            var playerData = DataManager.Instance.PlayerData;
            if (playerData.IsHoldingItem(RequiredItem) &&
                playerData.CurrentEquippedItem.Quantity >= RequiredQuantity)
            {
                satisfied = true;
            }
        }
        else
        {
            var item = DataManager.Instance.InventoryData.GetExistingItem(RequiredItem);
            // For the inventory, a required quantity of zero means the item must be absent. With
            // quantity 0, a missing item passes, while an item present in any amount fails the
            // RequiredQuantity > 0 test below.
            if (item == null && RequiredQuantity == 0)
            {
                satisfied = true;
            }
            else if (item != null)
            {
                if (item.Quantity >= RequiredQuantity && RequiredQuantity > 0)
                {
                    satisfied = true;
                }
            }
        }

        return satisfied;
    }

    public bool IsEmpty()
    {
        bool empty = false;

        if (RequiredItem == null)
        {
            empty = true;
        }

        return empty;
    }
}
