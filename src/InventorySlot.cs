/*
 * One row in the inventory list. Setup binds an Item and shows its thumbnail and count. Gaining
 * selection fills the shared detail panel and moves the scrollbar, and PickItem passes the item
 * and this row to InventoryManager.ItemSelected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class InventorySlot : MonoBehaviour, ISelectHandler
{
    protected Item BackingItem;
    [SerializeField] private Text itemDescriptionText;
    [SerializeField] private Image itemImage;
    [SerializeField] private TextMeshProUGUI itemQuantity;
    [SerializeField] private Text itemNameText;
    [SerializeField] private Image itemThumbnail;
    private Scrollbar itemScrollbar;
    [SerializeField] private GameObject itemScrollbarObject;
    [SerializeField] private InventoryManager inventoryManager;

    private void Awake()
    {
        itemScrollbar = itemScrollbarObject.GetComponent<Scrollbar>();
    }

    public void PickItem()
    {
        inventoryManager.ItemSelected(BackingItem, gameObject);
    }

    public void Setup(Item item)
    {
        BackingItem = item;

        if (BackingItem != null)
        {
            itemThumbnail.sprite = BackingItem.Thumbnail;
            // A single item shows no number; for example, a Quantity of 3 shows "3".
            itemQuantity.text = BackingItem.Quantity > 1 ? BackingItem.Quantity.ToString() : string.Empty;
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        var totalItems = DataManager.Instance.InventoryData.Count;
        var currentIndex = DataManager.Instance.InventoryData.IndexOf(BackingItem);

        // The first and last rows pin the scrollbar to its ends; otherwise the value is index over
        // count, so row 2 of 5 gives 0.4.
        if (currentIndex == 0)
            itemScrollbar.value = 0;
        else if (currentIndex == totalItems - 1)
            itemScrollbar.value = 1;
        else
            itemScrollbar.value = currentIndex / (float)totalItems;

        itemDescriptionText.text = BackingItem.Description;
        itemImage.sprite = BackingItem.Image;
        itemNameText.text = BackingItem.Name;
    }
}
