/*
 * When this item is selected, moves the scrollbar to match the item's place among its siblings.
 * This applies to a list that scrolls on exactly one axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollableItem : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    private GameObject contentObject;

    private Scrollbar scrollbar;

    [SerializeField]
    private GameObject scrollbarObject;

    [SerializeField]
    private ScrollRect scrollRectObject;

    private void Awake()
    {
        scrollbar = scrollbarObject.GetComponent<Scrollbar>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        var count = contentObject.transform.childCount;
        var thisIndex = transform.GetSiblingIndex();

        if (scrollRectObject.horizontal && !scrollRectObject.vertical)
        {
            if (thisIndex == 0)
            {
                scrollbar.value = 0;
                return;
            }

            if (thisIndex == count - 1)
            {
                scrollbar.value = 1;
                return;
            }

            // For example, index 2 of 5 gives 2/4 = 0.5.
            scrollbar.value = ((float)thisIndex / (count - 1));
        }
        else if (!scrollRectObject.horizontal && scrollRectObject.vertical)
        {
            if (thisIndex == 0)
            {
                // A vertical scrollbar reads 1 at the top and 0 at the bottom, so the first item
                // maps to 1.
                scrollbar.value = 1;
                return;
            }

            if (thisIndex == count - 1)
            {
                scrollbar.value = 0;
                return;
            }

            // For example, index 1 of 5 gives 1 - 0.25 = 0.75.
            scrollbar.value = 1.0f - ((float)thisIndex / (count - 1));
        }
    }
}
