/*
 * Turns off its Button component after a click, so further clicks are ignored.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DisableButtonOnClick : MonoBehaviour
{
    private Button button;

    public void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(DisableOnClick);
    }

    private void DisableOnClick()
    {
        button.enabled = false;
    }
}
