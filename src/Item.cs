/*
 * Defines an inventory item asset with display text and images, a drop lock, events run on use,
 * and a stack Quantity.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "NewItem", menuName = "Item")]
public class Item : ScriptableObject
{
    [SerializeField] public bool DenyDrop;

    [SerializeField] public string Description;

    [SerializeField] public EventCollection EventCollection;

    [SerializeField] public Sprite Image;

    [SerializeField] public string Name;

    public int Quantity;

    [SerializeField] public Sprite Thumbnail;
}
