/*
 * When the object starts, switches off the event system and input module, then switches them back
 * on after Delay seconds. UI input is ignored during that time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputDelay : MonoBehaviour
{
    [SerializeField]
    public EventSystem EventSystem;

    [SerializeField]
    public BaseInputModule InputModule;

    [SerializeField]
    public float Delay;

    private OSCManager oscManager;

    private void Awake()
    {
        oscManager = OSCManager.Instance;
    }

    public void Start()
    {
        StartCoroutine(DelayInput());
    }

    private IEnumerator DelayInput()
    {
        //hacky way to disable input for a duration of time.
        EventSystem.enabled = false;
        InputModule.enabled = false;

        // WaitForSeconds uses scaled time, so a time scale of 0 keeps input off.
        yield return new WaitForSeconds(Delay);

        EventSystem.enabled = true;
        InputModule.enabled = true;
    }
}
