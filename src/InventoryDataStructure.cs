/*
 * Keeps the player's inventory as a name-sorted list where items whose names match, ignoring case,
 * share one entry with a Quantity from 1 to 99. Add and Remove adjust that count, then cap or drop
 * the entry and re-sort the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class InventoryDataStructure : List<Item>
{
    /// <summary>
    /// These methods hide List&lt;Item&gt;.Add and Remove, so calls made through a plain
    /// List&lt;Item&gt; reference skip the merging, capping and sorting.
    /// </summary>
    new public void Add(Item newItem)
    {
        Add(newItem, 1);
    }

    new public void Add(Item newItem, int quantity)
    {
        var backingItem = GetExistingItem(newItem);

        if (backingItem != null)
        {
            backingItem.Quantity += quantity;
        }
        else
        {
            // The caller's Item object itself is stored, and its Quantity is overwritten.
            newItem.Quantity = quantity;
            base.Add(newItem);
            backingItem = GetExistingItem(newItem);
        }

        CheckItemBoundaries(backingItem);
        ResortItems();
    }

    /// <summary>
    /// Example: 95 plus 10 gives 105, which is capped to 99; 2 minus 3 gives -1, so the entry is
    /// removed.
    /// </summary>
    private void CheckItemBoundaries(Item recentlyChangedItem)
    {
        //Cap the quantity if needed
        if (recentlyChangedItem.Quantity > 99)
        {
            recentlyChangedItem.Quantity = 99;
            return;
        }

        //Remove item if quantity drops to 0 or below
        if (recentlyChangedItem.Quantity <= 0)
        {
            base.Remove(recentlyChangedItem);
        }
    }

    public Item GetExistingItem(Item itemToSearchFor)
    {
        return this.SingleOrDefault(items => items.Name.Equals(itemToSearchFor.Name, StringComparison.InvariantCultureIgnoreCase));
    }

    new public void Remove(Item itemToRemove)
    {
        Remove(itemToRemove, 1);
    }

    new public void Remove(Item itemToRemove, int quantity)
    {
        var backingItem = GetExistingItem(itemToRemove);
        if (backingItem != null)
        {
            backingItem.Quantity -= quantity;
            CheckItemBoundaries(backingItem);
            ResortItems();
        }
    }

    private void ResortItems()
    {
        Sort((item1, item2) => item1.Name.CompareTo(item2.Name));
    }
}
