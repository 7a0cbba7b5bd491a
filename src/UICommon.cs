/*
 * Coroutines that fade a CanvasGroup in or out over about a quarter second at rate 4, then run an
 * optional callback.
 */
using System;
using System.Collections;
using UnityEngine;

public static class UICommon
{
    public static IEnumerator FadeCanvasIn(CanvasGroup canvasGroup, Action callbackAction = null)
    {
        float rate = 4.0f;
        float progress = 0f;

        // Alpha is set before progress grows, so the last frame sits just below 1; the final
        // assignment snaps it to 1, and only then is interaction enabled.
        while (progress <= 1)
        {
            canvasGroup.alpha = Mathf.Lerp(0, 1, progress);
            progress += rate * Time.deltaTime;

            yield return null;
        }

        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        callbackAction?.Invoke();
    }

    public static IEnumerator FadeCanvasOut(CanvasGroup canvasGroup, Action callbackAction = null)
    {
        float rate = 4.0f;
        float progress = 0f;
        float startAlpha = canvasGroup.alpha;

        // Interaction is turned off before the fade starts, so clicks cannot land while the canvas
        // fades.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        // The fade starts from the current alpha; the lerp target is -0.1, so alpha reaches zero a
        // little before progress reaches 1.
        while (progress <= 1)
        {
            canvasGroup.alpha = Mathf.Lerp(startAlpha, -.1f, progress);
            progress += rate * Time.deltaTime;

            yield return null;
        }

        canvasGroup.alpha = 0;
        callbackAction?.Invoke();
    }
}
