using System;
using UnityEngine;

public class AnimationCallback : MonoBehaviour
{
    // AnimationStartedCallback is called from an animation if
    // an animation event is added to fire on animation start
    public Action AnimationStartedCallback;

    // AnimationFinishedCallback is called from an animation if
    // an animation event is added to fire on animation finish
    public Action AnimationFinishedCallback;

    public void OnAnimationStarted()
    {
      // Copy then clear before invoking, so a callback that assigns a new callback keeps it, and a
      // repeated event fires nothing.
      Action callback = AnimationStartedCallback;
      AnimationStartedCallback = null; // Clear the callback to avoid re-fires

      callback?.Invoke(); // Invoke the callback
    }

    public void OnAnimationFinished()
    {
      Action callback = AnimationFinishedCallback;
      AnimationFinishedCallback = null; // Clear the callback to avoid re-fires

      callback?.Invoke(); // Invoke the callback
    }
}
