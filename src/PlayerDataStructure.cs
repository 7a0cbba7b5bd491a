/*
 * Serializable player snapshot holding position, facing, an armor flag and play time. The equipped
 * Item itself is not serialized; its name goes in CurrentEquippedItemSerialized and is matched
 * back to an item on load. IsHoldingItem compares names ignoring case and returns false when
 * nothing is equipped.
 */
using System;

[Serializable]
public class PlayerDataStructure
{
    [NonSerialized]
    public Item CurrentEquippedItem;
    public string CurrentEquippedItemSerialized;
    public FacingDirection CurrentPlayerFacingDirection;
    public float CurrentPlayerPosX;
    public float CurrentPlayerPosY;
    public bool HasArmor;
    public TimeSpan PlayTime;

    public PlayerDataStructure()
    {
        HasArmor = false;
        PlayTime = new TimeSpan();
    }

    public bool IsHoldingItem(Item itemToCheck)
    {
        var itemMatched = false;
        if (CurrentEquippedItem != null)
        {
            if (CurrentEquippedItem.Name.Equals(itemToCheck.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                itemMatched = true;
            }
        }

        return itemMatched;
    }
}
