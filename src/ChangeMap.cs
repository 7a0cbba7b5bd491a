/*
 * Trigger zone that starts a map change when an object tagged Player enters it while this
 * component is enabled. It stops the player moving and copies its inspector settings into a fresh
 * ChangeMapEvent. Those settings cover destination, music, backgrounds and transition type. The
 * event then goes to the TransitionManager singleton, which chooses between a move within the
 * current scene and a scene load.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeMap : MonoBehaviour
{
    public ScreenTransitionType ScreenTransitionType = ScreenTransitionType.Wipe;
    [SerializeField] public AudioClip NewBGMusic;
    [SerializeField] public string NewGridName;
    [SerializeField] public string NewMapName;
    [SerializeField] public string NewSceneName;
    [SerializeField] public List<GameObject> ParallaxBackgrounds;
    /// <summary>
    /// Added to the x and y of the warp target, or of the player's own position when no target is
    /// found; z is not used.
    /// </summary>
    public Vector3 PlayerChange;
    [SerializeField] public bool ShowBackground = false;
    [SerializeField] public string WarpToObjectName;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player") && this.enabled)
        {
            Player.Instance.DenyMovement();
            var transitionManager = TransitionManager.Instance;
            // A new event instance on every entry, so each transition completes its own event
            // object.
            var changeMapEvent = ScriptableObject.CreateInstance<ChangeMapEvent>();

            changeMapEvent.NewBGMusic = NewBGMusic;
            changeMapEvent.NewGridName = NewGridName;
            changeMapEvent.NewSceneName = NewSceneName;
            changeMapEvent.NewMapName = NewMapName;
            changeMapEvent.ParallaxBackgrounds = ParallaxBackgrounds;
            changeMapEvent.PlayerChange = PlayerChange;
            changeMapEvent.ShowBackground = ShowBackground;
            changeMapEvent.ScreenTransitionType = ScreenTransitionType;
            changeMapEvent.WarpToObjectName = WarpToObjectName;
            transitionManager.ChangeMap(changeMapEvent);

        }
    }
}
