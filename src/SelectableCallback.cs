/*
 * Forwards selection events, with their event data, to a UnityEvent set in the Inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SelectableCallback : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    public UnityEvent<BaseEventData> OnSelectCallback;

    public void OnSelect(BaseEventData eventData)
    {
        OnSelectCallback?.Invoke(eventData);
    }
}
