/*
 * Toggles the debug screen when the mouse is released over this object's image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DebugActivator : MonoBehaviour
{
    public void OnMouseUp()
    {
        DebugManager.Instance.ShowHideDebugScreen();
    }
}
