/*
 * Plays a side door's open and close animations and fades its room-hiding tilemaps in response to
 * two trigger zones, one outside and one inside the room. The zones report through UpdateStep.
 * hasEntered marks that the door opened for the current approach, and isInRoom marks that the
 * player reached the inner zone. Fades go to a UIObjectsManager found in the scene, addressed by
 * each tilemap's path.
 */
using UnityEngine;

public class SideDoor : MonoBehaviour
{
    private Player player => Player.Instance;
    private Animator doorAnimator;

    [SerializeField]
    private SideDoorDirection doorDirection;

    [SerializeField]
    private string doorOpenAnimation;

    [SerializeField]
    private string doorCloseAnimation;

    private bool hasEntered = false;

    private bool isInRoom = false;

    [SerializeField]
    private Transform roomHidingTileMap;

    [SerializeField]
    private Transform outerRoomHidingTileMap;

    private UIObjectsManager UIObjectsManager => FindObjectOfType<UIObjectsManager>();

    private void Awake()
    {
        doorAnimator = GetComponent<Animator>();
    }

    private void HideWall(Transform wallToHide)
    {
        var modifyObjectAlphaEvent = ScriptableObject.CreateInstance<ModifyObjectAlphaEvent>();
        modifyObjectAlphaEvent.ModifyObjectAlphaEventType =
            ModifyObjectAlphaEventType.FadeTileMapOut;
        modifyObjectAlphaEvent.ObjectPath = wallToHide.GetPath();
        UIObjectsManager.ProcessModifyObjectAlphaEvent(modifyObjectAlphaEvent);
    }

    private void ShowWall(Transform wallToShow)
    {
        var modifyObjectAlphaEvent = ScriptableObject.CreateInstance<ModifyObjectAlphaEvent>();
        modifyObjectAlphaEvent.ModifyObjectAlphaEventType = ModifyObjectAlphaEventType.FadeTileMapIn;
        modifyObjectAlphaEvent.ObjectPath = wallToShow.GetPath();
        UIObjectsManager.ProcessModifyObjectAlphaEvent(modifyObjectAlphaEvent);
    }

    public void UpdateStep(SideDoorTriggerLocation triggerLocation, SideDoorTriggerAction action)
    {
        switch (triggerLocation)
        {
            // Opening the door fades out the room-hiding tilemap. hasEntered stops repeated outer
            // enters from replaying the open animation.
            case SideDoorTriggerLocation.OutsideRoom
                when action == SideDoorTriggerAction.Enter:
                if (!isInRoom && !hasEntered)
                {
                    hasEntered = true;
                    doorAnimator.Play(doorOpenAnimation);
                    if (roomHidingTileMap != null)
                    {
                        HideWall(roomHidingTileMap);
                    }
                }
                break;
            // The door closes when the player leaves the outer zone after reaching the room, or
            // while moving away from the door: right past a left door or left past a right door.
            // Otherwise nothing changes, for example at zero horizontal velocity, and hasEntered
            // stays set.
            case SideDoorTriggerLocation.OutsideRoom
                when action == SideDoorTriggerAction.Exit:
                if (isInRoom || (
                        player.CurrentVelocity.x > 0f &&
                        doorDirection == SideDoorDirection.Left) || (
                        player.CurrentVelocity.x < 0f &&
                        doorDirection == SideDoorDirection.Right))
                {
                    // Both flags reset, so the next approach opens the door again.
                    isInRoom = false;
                    hasEntered = false;
                    doorAnimator.Play(doorCloseAnimation);

                    if (roomHidingTileMap != null)
                    {
                        ShowWall(roomHidingTileMap);
                    }
                }
                break;
            // Reaching the inner zone fades the outer-room tilemap back in.
            case SideDoorTriggerLocation.InsideRoom
                when action == SideDoorTriggerAction.Enter:
                if (!isInRoom)
                {
                    isInRoom = true;
                    if (outerRoomHidingTileMap != null)
                    {
                        ShowWall(outerRoomHidingTileMap);
                    }
                }
                break;
            // This fades the outer-room tilemap out again but leaves isInRoom set. The next
            // outer-zone exit therefore closes the door whatever the velocity.
            case SideDoorTriggerLocation.InsideRoom
                when action == SideDoorTriggerAction.Exit:
                if (isInRoom)
                {
                    if (outerRoomHidingTileMap != null)
                    {
                        HideWall(outerRoomHidingTileMap);
                    }
                }
                break;
        }
    }
}
