/*
 * On each frame, shows or hides the viewport canvas according to ShouldShowViewport and, while it
 * is shown, mirrors the equipped item's thumbnail from DataManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ViewportManager : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Image EquippedItemImage;
    public bool ShouldShowViewport = true;
    private Item currentlyEquippedItem;

    private DataManager dataManager => DataManager.Instance;

    private void Update()
    {
        if (ShouldShowViewport)
        {
            if (canvasGroup.alpha != 1)
                canvasGroup.alpha = 1;

            if (dataManager.PlayerData.CurrentEquippedItem != null)
            {
                // Items are compared by name, ignoring case, so the sprite is only reassigned when
                // the equipped item's name changes.
                if ((currentlyEquippedItem == null) || currentlyEquippedItem.Name.Equals(dataManager.PlayerData.CurrentEquippedItem.Name, StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    currentlyEquippedItem = dataManager.PlayerData.CurrentEquippedItem;
                    EquippedItemImage.gameObject.SetActive(true);
                    EquippedItemImage.sprite = currentlyEquippedItem.Thumbnail;
                }
            }
            else if (dataManager.PlayerData.CurrentEquippedItem == null && (currentlyEquippedItem != null || EquippedItemImage.gameObject.activeInHierarchy == true))
            {
                // With nothing equipped, the image hides once and stays hidden until an item
                // appears.
                currentlyEquippedItem = null;
                EquippedItemImage.gameObject.SetActive(false);
            }
        }
        else
        {
            // While the viewport is hidden, the equipped image is left as it was and only the
            // alpha drops to 0.
            if (canvasGroup.alpha != 0)
                canvasGroup.alpha = 0;
        }
    }
}
