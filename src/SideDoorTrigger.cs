/*
 * Reports Player-tagged colliders entering or leaving this trigger to the SideDoor on this object
 * or a parent, along with this trigger's location. Colliders whose name contains HitBox are
 * ignored.
 */
using UnityEngine;

public class SideDoorTrigger : MonoBehaviour
{
    private SideDoor sideDoor;

    [SerializeField]
    private SideDoorTriggerLocation triggerLocation;

    private void Awake()
    {
        sideDoor = GetComponentInParent<SideDoor>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !collision.name.Contains("HitBox"))
        {
            sideDoor.UpdateStep(triggerLocation, SideDoorTriggerAction.Enter);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !collision.name.Contains("HitBox"))
        {
            sideDoor.UpdateStep(triggerLocation, SideDoorTriggerAction.Exit);
        }
    }
}
