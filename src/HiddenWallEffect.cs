/*
 * Fades this tilemap out while the player is inside its trigger and fades it back in on exit. An
 * optional overlay tilemap gets the opposite fade each time. The hideWall flag stops repeated
 * enter or exit events from sending duplicate fades. Each fade goes to a UIObjectsManager found in
 * the scene and addresses its target by hierarchy path.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class HiddenWallEffect : MonoBehaviour
{
    //Describes the area in which the player hides
    private bool hideWall;

    [SerializeField]
    private Tilemap overlayMap;
    /// <summary>
    /// The manager is looked up again on every access instead of being cached.
    /// </summary>
    private UIObjectsManager UIObjectsManager => FindObjectOfType<UIObjectsManager>();

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !hideWall)
        {
            hideWall = true;

            var modifyObjectAlphaEvent = ScriptableObject.CreateInstance<ModifyObjectAlphaEvent>();
            modifyObjectAlphaEvent.ModifyObjectAlphaEventType =
                ModifyObjectAlphaEventType.FadeTileMapOut;
            modifyObjectAlphaEvent.ObjectPath = transform.GetPath();
            UIObjectsManager.ProcessModifyObjectAlphaEvent(modifyObjectAlphaEvent);

            if (overlayMap != null)
            {
                // The same event object is reused for the overlay, with only its type and path
                // changed after the first request.
                modifyObjectAlphaEvent.ModifyObjectAlphaEventType =
                    ModifyObjectAlphaEventType.FadeTileMapIn;
                modifyObjectAlphaEvent.ObjectPath = overlayMap.transform.GetPath();
                UIObjectsManager.ProcessModifyObjectAlphaEvent(modifyObjectAlphaEvent);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && hideWall)
        {
            hideWall = false;

            var modifyObjectAlphaEvent = ScriptableObject.CreateInstance<ModifyObjectAlphaEvent>();
            // This reverses both fades made on entry.
            modifyObjectAlphaEvent.ModifyObjectAlphaEventType =
                ModifyObjectAlphaEventType.FadeTileMapIn;
            modifyObjectAlphaEvent.ObjectPath = transform.GetPath();
            UIObjectsManager.ProcessModifyObjectAlphaEvent(modifyObjectAlphaEvent);

            if (overlayMap != null)
            {
                modifyObjectAlphaEvent.ModifyObjectAlphaEventType =
                    ModifyObjectAlphaEventType.FadeTileMapOut;
                modifyObjectAlphaEvent.ObjectPath = overlayMap.transform.GetPath();
                UIObjectsManager.ProcessModifyObjectAlphaEvent(modifyObjectAlphaEvent);
            }
        }
    }
}
