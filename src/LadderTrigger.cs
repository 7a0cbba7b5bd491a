/*
 * Sets the player's ladder flag while a Player-tagged collider overlaps this box trigger, and
 * clears the flag on exit.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class LadderTrigger : MonoBehaviour
{
    private Player player => Player.Instance;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            player.IsOnLadder = true;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            player.IsOnLadder = false;
        }
    }
}
