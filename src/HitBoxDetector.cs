/*
 * Each hitbox adds an entering Interactable to the player's CollidingWith list for its own side
 * and removes it again on exit.
 */
using UnityEngine;

public class HitBoxDetector : MonoBehaviour {

    [SerializeField]
    private FacingDirection HitBoxLocation;

    private void OnTriggerEnter2D(Collider2D collision) {
        var interactable = collision.gameObject.GetComponent<Interactable>();
        if (interactable != null) {
            // Player.Awake creates only the Left and Right keys, so any other HitBoxLocation fails
            // this lookup.
            Player.Instance.CollidingWith[HitBoxLocation].Add(interactable);
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        var interactable = collision.gameObject.GetComponent<Interactable>();
        if (interactable != null) {
            Player.Instance.CollidingWith[HitBoxLocation].Remove(interactable);
        }
    }
}
