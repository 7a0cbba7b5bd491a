/*
 * Serializable choice of whether an item must be held in hand or kept in inventory.
 */
using System;

[Serializable]
public enum ItemLocationRequirement
{
    ItemHeldInHand,
    ItemHeldInInventory
}
