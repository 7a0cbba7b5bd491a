/*
 * Collects readable facts about the running scene into one string dictionary: the hero's place and
 * state, each playing audio source, the held item, the save preview size, the controls canvas
 * order and the values of scrollbars on screen. A fact is written only when its object is found
 * (and, for the held item and scrollbars, showing), so a missing key means absent or hidden. The
 * same dictionary and player are then passed to Villagers and WorldObjects, whose writes land
 * after these and replace any equal key.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>The world facts the screen print adds to the texts: the hero, the sound and the camera.</summary>
public static class World
{
    /// <summary>
    /// Two fixed decimals in the invariant culture, so the text stays the same under any locale:
    /// 0.5f gives "0.50", 3f gives "3.00".
    /// </summary>
    public static string F(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    public static void AddFacts(Dictionary<string, string> facts)
    {
        // Without a Player there is no "hero" fact, and null is passed on to Villagers and
        // WorldObjects below.
        var player = Object.FindObjectOfType<Player>();
        if (player != null)
        {
            var position = player.transform.position;
            facts["hero"] = $"({F(position.x)}, {F(position.y)}) {player.CurrentState} facing {player.FacingDirection}";
        }

        var sound = SoundManager.Instance;
        if (sound != null)
        {
            Source(facts, "music", sound.musicSource);
            Source(facts, "ambience 1", sound.ambient1Source);
            Source(facts, "ambience 2", sound.ambient2Source);
            Source(facts, "ambience 3", sound.ambient3Source);
        }

        var viewport = Object.FindObjectOfType<ViewportManager>();
        // Written only while the image is active in the hierarchy; an image with no sprite stores
        // a null value under the key.
        if (viewport != null && viewport.EquippedItemImage.gameObject.activeInHierarchy) facts["held item"] = viewport.EquippedItemImage.sprite?.name;
        // Looked up by full path from the scene root; if nothing is at that path, no "save
        // preview" fact is written.
        var sprite = GameObject.Find("/Menu/MenuCanvas/LoadImageFrame/Preview")?.GetComponent<UnityEngine.UI.Image>().sprite;
        if (sprite != null) facts["save preview"] = $"{sprite.rect.width}x{sprite.rect.height}";

        var controls = OSCManager.Instance != null ? OSCManager.Instance.GetComponentInChildren<Canvas>() : null;
        // The canvas sorting order is written in the invariant culture, e.g. "5".
        if (controls != null) facts["controls layer"] = controls.sortingOrder.ToString(CultureInfo.InvariantCulture);
        Scrollbar(facts, "item list scrollbar", "/Menu/MenuCanvas/Items/Scrollbar");
        Scrollbar(facts, "save slots scrollbar", "/Menu/MenuCanvas/SaveLoad/Scrollbar");
        Scrollbar(facts, "choices scrollbar", "/ChoiceManager/ChoiceCanvas/Choices/Scrollbar");

        // These run last, so any key they write replaces one set above.
        Villagers.AddFacts(facts, player);
        WorldObjects.AddFacts(facts, player);
    }

    /// <summary>A scrollbar's value while it shows: active, its canvas group not at alpha 0.</summary>
    private static void Scrollbar(Dictionary<string, string> facts, string name, string path)
    {
        var scrollbar = GameObject.Find(path);
        // GetComponentInParent also checks the scrollbar's own object, so the nearest CanvasGroup
        // at or above it decides; alpha 0 counts as hidden and leaves no key.
        if (scrollbar != null && scrollbar.GetComponentInParent<CanvasGroup>().alpha > 0) facts[name] = F(scrollbar.GetComponent<UnityEngine.UI.Scrollbar>().value);
    }

    private static void Source(Dictionary<string, string> facts, string name, AudioSource source)
    {
        // A missing or stopped source leaves no key, so a stopped channel drops out of the facts
        // rather than showing a stale clip.
        if (source != null && source.isPlaying) facts[name] = $"{source.clip.name} at {F(source.volume)}";
    }
}
