using System.Collections.Generic;
using UnityEngine;
using static Build;

/// <summary>
/// The game's art and sound are not here: each sprite is a blank placeholder and each clip a name.
/// This registers what the scripts load through Resources, and the animator controllers the scenes
/// give their animators.
/// </summary>
public static class Art
{
    private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    private static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public static void Reset()
    {
        sprites.Clear();
        clips.Clear();
    }

    public static Sprite Sprite(string name, int width = 32, int height = 32)
    {
        if (!sprites.TryGetValue(name, out var sprite))
        {
            sprite = UnityEngine.Sprite.Blank(name, width, height, 16f);
            sprites[name] = sprite;
        }

        return sprite;
    }

    /// <summary>A named clip, registered where the scripts load music and ambience from.</summary>
    public static AudioClip Clip(string name, string folder = null)
    {
        if (!clips.TryGetValue(name, out var clip))
        {
            clip = new AudioClip(name);
            clips[name] = clip;
            if (folder != null) Resources.Register($"Sound/{folder}/{name}", clip);
        }

        return clip;
    }

    public static RuntimeAnimatorController Transitions()
    {
        var controller = new RuntimeAnimatorController("Transitions");
        foreach (var transition in new[] { "Fade", "FadeQuick", "CircleWipe", "RadialWipe", "RadialMask" })
        {
            controller.AddClip(transition + "Start", 0.5f);
            controller.AddClip(transition + "End", 0.5f, false, (0.5f, "OnAnimationFinished"));
        }

        return controller;
    }

    /// <summary>
    /// The hero's clips: the one-shot ones (land, runStop, kneel, stand) send
    /// AnimationFinishTrigger at their end; the layers pick tunic or armour.
    /// </summary>
    public static RuntimeAnimatorController Hero()
    {
        var controller = new RuntimeAnimatorController("Hero");
        foreach (var loop in new[] { "idle", "walk", "run", "inAir", "climb", "kneelIdle" })
        {
            controller.AddClip(loop, 0.5f, true);
            controller.AddParameter(loop, AnimatorControllerParameterType.Bool);
        }

        foreach (var once in new[] { "land", "runStop", "kneel", "stand" })
        {
            controller.AddClip(once, 0.25f, false, (0.25f, "AnimationFinishTrigger"));
            controller.AddParameter(once, AnimatorControllerParameterType.Bool);
        }

        controller.AddParameter("direction", AnimatorControllerParameterType.Float, 1f);
        controller.AddParameter("yVelocity", AnimatorControllerParameterType.Float);
        controller.AddParameter("HasArmor", AnimatorControllerParameterType.Bool);
        controller.layers.Clear();
        controller.AddLayer("WithTunic");
        controller.AddLayer("WithArmor");
        return controller;
    }

    /// <summary>Registers the assets the scripts load by path.</summary>
    public static void RegisterResources()
    {
        Clip("Title", "Music");
        Clip("ED_-_Town2", "Music");
        Clip("Forest", "Music");
        Clip("Wind", "Ambience");
        Clip("Birds", "Ambience");
        Clip("River", "Ambience");
    }
}
