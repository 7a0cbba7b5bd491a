/*
 * When this button gains UI selection, shows its SaveImage in the shared background image, or
 * clears and hides that image when no screenshot was assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonLoadImage : MonoBehaviour, ISelectHandler
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] public Sprite SaveImage;

    public void OnSelect(BaseEventData eventData)
    {
        if (SaveImage != null)
        {
            backgroundImage.sprite = SaveImage;
            backgroundImage.gameObject.SetActive(true);
        }
        else
        {
            backgroundImage.sprite = null;
            backgroundImage.gameObject.SetActive(false);
        }
    }
}
