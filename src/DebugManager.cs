/*
 * Keeps one debug overlay alive across scenes: the first instance survives loads, and later copies
 * destroy themselves. Other code sets the overlay's text, and the canvas is shown or hidden by
 * flipping its enabled flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour
{
    [SerializeField]
    private Canvas debugCanvas;
    [SerializeField]
    private Text debugText;

    public static DebugManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else
        {
            if (Instance != this)
                Destroy(gameObject);
        }
    }

    public void SetDebugText(string text)
    {
        debugText.text = text;
    }

    public void ShowHideDebugScreen()
    {
        debugCanvas.enabled = !debugCanvas.enabled;
    }
}
