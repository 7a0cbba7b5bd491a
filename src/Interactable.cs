/*
 * Base for objects the player can interact with: a busy flag, the player state it requires and an
 * entry point.
 */
using UnityEngine;

public abstract class Interactable : MonoBehaviour
{
    public GameObject EmoteDisplay;

    public abstract bool IsExecuting { get; set; }

    public abstract PlayerState RequiredPlayerState { get; }

    public abstract void Interact(ExecutionTrigger trigger);
}
