/*
 * Serializable choice of adding an item or removing one.
 */
using System;

[Serializable]
public enum ItemManipulationOperation
{
    Add,
    Remove
}
