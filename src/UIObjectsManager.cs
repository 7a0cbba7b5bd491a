/*
 * Fades a tilemap, found by path, in or out for a ModifyObjectAlphaEvent. Only the alpha of the
 * tilemap's color changes, over about a quarter second, and the event is completed when the fade
 * ends.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;

public class UIObjectsManager : MonoBehaviour
{
    private IEnumerator FadeTilemapIn(Tilemap tilemap, ModifyObjectAlphaEvent modifyObjectAlphaEvent)
    {
        float rate = 4.0f;
        float progress = 0f;

        var existingColor = tilemap.color;

        while (progress <= 1)
        {
            // Alpha rises from 0 and is snapped to 1 at the end, since the last frame stops just
            // short of it.
            existingColor.a = Mathf.Lerp(0, 1, progress);
            progress += rate * Time.deltaTime;

            tilemap.color = existingColor;

            yield return null;
        }

        existingColor.a = 1;
        tilemap.color = existingColor;

        modifyObjectAlphaEvent.CompleteEvent();
    }

    private IEnumerator FadeTilemapOut(Tilemap tilemap, ModifyObjectAlphaEvent modifyObjectAlphaEvent)
    {
        float rate = 4.0f;
        float progress = 0f;

        var existingColor = tilemap.color;

        while (progress <= 1)
        {
            // The fade starts from alpha 1 whatever the current value is. The lerp towards -0.1
            // reaches zero a little early, and the end sets exactly 0.
            existingColor.a = Mathf.Lerp(1, -.1f, progress);
            progress += rate * Time.deltaTime;

            tilemap.color = existingColor;

            yield return null;
        }

        existingColor.a = 0;
        tilemap.color = existingColor;

        modifyObjectAlphaEvent.CompleteEvent();
    }

    public void ProcessModifyObjectAlphaEvent(ModifyObjectAlphaEvent modifyObjectAlphaEvent)
    {
        // CompleteEvent is called only by the fade coroutines, so an object with no Tilemap, or an
        // event of another type, starts nothing and completes nothing.
        var gameObject = modifyObjectAlphaEvent.ObjectPath.FindExt();

        if (gameObject != null)
        {
            if (modifyObjectAlphaEvent.ModifyObjectAlphaEventType == ModifyObjectAlphaEventType.FadeTileMapIn)
            {
                var tileMap = gameObject.GetComponent<Tilemap>();

                if (tileMap != null)
                {
                    StartCoroutine(FadeTilemapIn(tileMap, modifyObjectAlphaEvent));
                }
            }
            else if (modifyObjectAlphaEvent.ModifyObjectAlphaEventType == ModifyObjectAlphaEventType.FadeTileMapOut)
            {
                var tileMap = gameObject.GetComponent<Tilemap>();

                if (tileMap != null)
                {
                    StartCoroutine(FadeTilemapOut(tileMap, modifyObjectAlphaEvent));
                }
            }
        }
        else
        {
            // An unknown path throws instead of completing the event.
            throw new Exception("Not able to find game object at path:" + modifyObjectAlphaEvent.ObjectPath);
        }
    }
}
