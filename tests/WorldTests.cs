/*
 * Integration tests that drive a running game through a Play session with timed key presses and
 * waits, then check state through its text facts, HeroX and HeroState. The helpers turn the
 * village layout into movement: WalkTo steps the hero toward an x position, submitting any
 * walk-over event on the way, and Talk stops 1.1 units left of a villager and presses Z. Each test
 * owns its own Play in a using block, starts a new game and ends with NoErrors. Some tests also
 * reach into scene objects directly, through GameObject.Find, singletons or reflection, to set
 * values or call members.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.U2D;
using Xunit;

/// <summary>
/// Sound, map changes, the camera, day and night, world objects and the villagers' own behaviours,
/// each driven with keys through the village (the event villagers stand from x 30, the moving
/// villagers and creatures in the map's second grid from x 100).
/// </summary>
public class WorldTests
{
    /// <summary>
    /// Splitting on '(', ',' and ')' puts the text after the first '(' at element 1, so index 0
    /// reads the first number; for a fact like "x (12.5, 3)" index 0 gives 12.5 and index 1 gives
    /// 3. Invariant culture keeps '.' as the decimal point on any machine.
    /// </summary>
    private static float Number(string text, int index = 0) =>
        float.Parse(text.Split('(', ',', ')')[index + 1].Trim(), CultureInfo.InvariantCulture);

    /// <summary>Submits whatever a walk-over event on the way shows until no event runs.</summary>
    private static void Settle(Play play)
    {
        // At most eight rounds of one second and an Enter press, stopping as soon as the "events
        // running" fact is null.
        for (var i = 0; i < 8 && play.Fact("events running") != null; i++) play.Do("wait 1s", "press Enter");
    }

    /// <summary>Walks to x, handling what the way brings, and ends facing right.</summary>
    private static Play WalkTo(Play play, float x)
    {
        // Up to ten steps, stopping once the hero is within 0.25 units of x, so a blocked or far
        // walk ends after ten tries instead of looping.
        for (var i = 0; i < 10 && Math.Abs(play.HeroX - x) > 0.25f; i++)
        {
            // Submits a walk-over event hit by the previous step before walking again.
            Settle(play);
            var distance = x - play.HeroX;
            // Holds for 12 per unit of distance, at least 1; a distance of -2.5 gives "hold Left
            // 30".
            play.Do($"hold {(distance > 0 ? "Right" : "Left")} {Math.Max(1, (int)(Math.Abs(distance) * 12))}", "wait 5");
        }

        // A short Right press turns the hero back right after overshooting; it may move the hero
        // slightly past x.
        if (play.Fact("hero").EndsWith("Left")) play.Do("hold Right 2");
        return play;
    }

    /// <summary>Walks up to the villager standing at x and talks to it.</summary>
    private static Play Talk(Play play, float x, string wait = "wait 0.5s") => WalkTo(play, x - 1.1f).Do("press Z", wait);

    /// <summary>
    /// The villager at x 34 warps the hero into the second grid, landing at x 104; three seconds
    /// covers the transition.
    /// </summary>
    private static Play ToGrid2(Play play) => Talk(play, 34, "wait 3s");

    [Fact]
    public void SoundEventsPlayTurnDownAndStopEachChannelAndTheTriggerAndSettingChangeTheMusic()
    {
        using var play = new Play();
        // The villager at x 30 starts the music, all three ambience channels and the effects
        // source.
        Talk(play.NewGame(), 30, "wait 2.5s");
        Assert.Equal("Festival at 1.00", play.Fact("music"));
        Assert.Equal("Wind at 0.80", play.Fact("ambience 1"));
        Assert.Equal("Birds at 0.60", play.Fact("ambience 2"));
        Assert.Equal("River at 0.40", play.Fact("ambience 3"));
        Assert.Equal("Lute at 1", play.Fact("effects"));

        // The volume setting, lowered to 70% on the menu's settings screen, reaches every source.
        play.Do("press M", "wait 1s", "press Down", "press Down", "press Down", "press Enter", "wait 1s", "press Left", "press Left", "press Left");
        // Every source now reads 0.70, including ambience 3, which was at 0.40 before.
        Assert.Equal("Festival at 0.70", play.Fact("music"));
        Assert.Equal("River at 0.70", play.Fact("ambience 3"));
        Assert.Equal("Lute at 0.7", play.Fact("effects"));
        // The first Escape leaves the settings screen, the second closes the menu.
        play.Do("press Escape", "wait 1s", "press Escape", "wait 1s");

        // Talking again continues the same villager's events: first music and effects are turned
        // down, then the next press stops the music and ambience channels.
        play.Do("press Z", "wait 0.5s");
        Assert.Equal("Festival at 0.50", play.Fact("music"));
        Assert.Equal("Lute at 0.3", play.Fact("effects"));
        play.Do("press Z", "wait 0.5s");
        Assert.Null(play.Fact("music"));
        Assert.Null(play.Fact("ambience 1"));
        Assert.Null(play.Fact("ambience 3"));

        // The trigger near x 57 starts new music, which comes in at the 70% setting chosen
        // earlier.
        WalkTo(play, 57).Do("wait 1s");
        Assert.Equal("Harbor at 0.70", play.Fact("music"));
        play.NoErrors();
    }

    [Fact]
    public void MapChangesWarpToTheSecondGridAndBackWithBoundsBackgroundsAndMusicAndForwardToEndEndsTheDemo()
    {
        using var play = new Play();
        ToGrid2(play.NewGame());
        // The warp puts the hero exactly on 104, where the second grid's entrance is.
        Assert.Equal(104f, play.HeroX);
        Assert.Equal("Highlands at 1.00", play.Fact("music"));
        Assert.StartsWith("Mountains(Clone) ", play.Fact("parallax"));

        // The villager at x 106 warps back to the first grid at x 31.
        Talk(play, 106, "wait 3s");
        Assert.Equal(31f, play.HeroX);
        Assert.Equal("ED_-_Town2 at 1.00", play.Fact("music"));
        Assert.StartsWith("Forest(Clone) ", play.Fact("parallax"));

        // Walking right past x 58 leaves through the map edge and lands at the second grid's
        // entrance again.
        WalkTo(play, 58).Do("hold Right 20", "wait 3s");
        Assert.Equal(104f, play.HeroX);
        Assert.Equal("Highlands at 1.00", play.Fact("music"));

        // The villager at x 108 ends the demo; Enter on the end scene then leads back to Title.
        Talk(play, 108, "wait 3s");
        Assert.Equal("EndDemoScene", play.Fact("scene"));
        Assert.Null(play.Fact("hero"));
        Assert.Null(play.Fact("music"));
        play.Do("wait 1s", "press Enter", "wait 3s");
        Assert.Equal("Title", play.Fact("scene"));
        play.NoErrors();
    }

    [Fact]
    public void TheCameraShakesStopsAndStartsFollowingRoundsToPixelsAndTheParallaxLayersFollowIt()
    {
        using var play = new Play();
        // The villager at x 32 starts a shake, checked while its event still runs.
        Talk(play.NewGame(), 32, "wait 0.25s");
        Assert.Equal("2", play.Fact("camera shake"));
        Assert.NotNull(play.Fact("events running"));
        // The event finishes while the shake still goes on, and the camera has stopped following.
        play.Do("wait 1s");
        Assert.Null(play.Fact("events running"));
        Assert.EndsWith(" still", play.Fact("camera"));
        Assert.Equal("2", play.Fact("camera shake"));
        play.Do("wait 2s");
        Assert.Null(play.Fact("camera shake"));
        // A CameraShakeEvent made by Events.E without setup, run straight on the manager, must
        // still raise OnEventComplete.
        var zero = Events.E<CameraShakeEvent>();
        var shaken = false;
        zero.OnEventComplete += _ => shaken = true;
        UnityEngine.Object.FindObjectOfType<CameraEffectsManager>().ExecuteCameraShakeEvent(zero);
        play.Do("wait 2");
        Assert.True(shaken);
        Assert.Null(play.Fact("camera shake"));

        // A still camera keeps its x while the hero walks left 30.
        var still = Number(play.Fact("camera"));
        play.Do("hold Left 30");
        Assert.Equal(still, Number(play.Fact("camera")));
        // Talking to the same villager again makes the camera follow the hero, and the cloud
        // texture has scrolled past 0.2.
        Talk(play, 32);
        Assert.EndsWith(" following Calen", play.Fact("camera"));
        Assert.True(GameObject.Find("/Clouds").GetComponent<MeshRenderer>().material.mainTextureOffset.x > 0.2f);

        play.Do("hold Left 7", "wait 2");
        var camera = Number(play.Fact("camera"));
        // The camera sits on the hero's x rounded to sixteenths: a hero at 31.53 gives 504.48,
        // rounded to 504, so 31.5.
        Assert.Equal(Math.Round(play.HeroX * 16) / 16, camera, 3);
        Assert.Equal(camera * 16, Math.Round(camera * 16), 3);
        // The third space-separated word of the parallax fact is the far layer's position, which
        // is expected at 0.8 of the camera's x.
        var far = play.Fact("parallax").Split(' ')[2];
        Assert.Equal(camera * 0.8f, float.Parse(far, CultureInfo.InvariantCulture), 2);
        play.NoErrors();
    }

    [Fact]
    public void DayAndNightEventsTurnTheVolumeWeightAndALoadedSaveBringsItBack()
    {
        using var play = new Play();
        // Day/night reads 0 before the press at x 34.9 and 1 after it.
        Assert.Equal("0", WalkTo(play.NewGame(), 34.9f).Fact("day/night"));
        play.Do("press Z", "wait 0.5s");
        Assert.Equal("1", play.Fact("day/night"));

        // Saved at night (slot 1), turned to day, loaded: night again.
        play.Do("press M", "wait 1s", "press Down", "press Enter", "wait 1s", "press Enter", "wait 2s", "press Escape", "wait 1s");
        play.Do("press Z", "wait 0.5s");
        Assert.Equal("0", play.Fact("day/night"));
        // Loading slot 1 restores night and puts the hero back near x 34.9, checked to whole
        // units.
        play.Do("press M", "wait 1s", "press Down", "press Down", "press Enter", "wait 1s", "press Enter", "wait 4s");
        Assert.Equal("1", play.Fact("day/night"));
        Assert.Equal(34.9f, play.HeroX, 0);
        play.NoErrors();
    }

    [Fact]
    public void ObjectChangesTilemapFadesAndParallaxChangesShowInTheWorld()
    {
        using var play = new Play();
        // The villager at x 38 switches the banner on and shows the Ruin tilemap together.
        Talk(play.NewGame(), 38);
        Assert.Equal("off", play.Fact("banner"));
        Assert.Equal("0", play.Fact("tilemap Ruin"));
        play.Do("press Z", "wait 0.5s");
        Assert.Equal("on", play.Fact("banner"));
        Assert.Equal("1", play.Fact("tilemap Ruin"));

        Talk(play, 40);
        // Before the change the Forest layer is off and the Mountains clone shows; after it Forest
        // shows its own layers.
        Assert.Matches(@"^Forest off; Mountains\(Clone\) Far [\d.]+ Near [\d.]+$", play.Fact("parallax"));
        play.Do("press Z", "wait 0.5s");
        Assert.Matches(@"^Forest Far [\d.]+ Near [\d.]+$", play.Fact("parallax"));
        play.NoErrors();
    }

    [Fact]
    public void TheTimelineStartsAndStopsAndTheTriggeredJugglerWaitsForItsClipThenSetsLayerAndBool()
    {
        using var play = new Play();
        // The villager at x 42 starts the timeline; the "Juggler" event waits for the juggle clip
        // before setting the bool and layer, so both are still unset here.
        Talk(play.NewGame(), 42, "wait 0.5s");
        Assert.Equal("Playing", play.Fact("stage"));
        Assert.Equal("juggle, happy False, layer ", play.Fact("juggler"));
        Assert.Equal("Juggler", play.Fact("events running"));
        play.Do("wait 0.6s");
        Assert.Equal("bow, happy True, layer Juggling", play.Fact("juggler"));
        Assert.Null(play.Fact("events running"));

        // A second press pauses the timeline, and the villager at x 44 puts the juggler back to
        // Idle while the layer set earlier stays.
        play.Do("press Z", "wait 0.5s");
        Assert.Equal("Paused", play.Fact("stage"));
        Talk(play, 44);
        Assert.Equal("Idle, happy False, layer Juggling", play.Fact("juggler"));
        play.NoErrors();
    }

    [Fact]
    public void ModifyPlayerChangesArmourKneelsAndShowsOnlyTheConfirmControlForACG()
    {
        using var play = new Play();
        // The villager at x 46 swaps armour for tunic, which shows in both the hero's layer and
        // the portrait.
        Talk(play.NewGame(), 46);
        Assert.Equal("WithArmor", play.Fact("hero layer"));
        Assert.Equal("armour", play.Fact("portrait"));
        play.Do("press Z", "wait 0.5s");
        Assert.Equal("WithTunic", play.Fact("hero layer"));
        Assert.Equal("tunic", play.Fact("portrait"));

        // The villager at x 48 kneels the hero: holding Right keeps the kneel, holding Up stands
        // and brings back the DPad control.
        Talk(play, 48);
        Assert.Equal("kneelIdle", play.HeroState);
        play.Do("hold Right 20");
        Assert.Equal("kneelIdle", play.HeroState);
        play.Do("hold Up 5", "wait 0.5s");
        Assert.Equal("idle", play.HeroState);
        Assert.NotNull(play.Text("/DPad/Text"));

        // Kneeling again this way shows only the confirm control until the kneel ends after 1.5
        // seconds.
        play.Do("press Z", "wait 0.5s");
        Assert.Equal("kneelIdle", play.HeroState);
        Assert.NotNull(play.Text("/ButtonConfirm/Text"));
        Assert.Null(play.Text("/ButtonCancel/Text"));
        Assert.Null(play.Text("/DPad/Text"));
        play.Do("wait 1.5s");
        Assert.Equal("idle", play.HeroState);
        Assert.NotNull(play.Text("/DPad/Text"));
        play.NoErrors();
    }

    [Fact]
    public void TheHiddenWallAndTheSideDoorHideAndShowTheirWallsAsTheHeroPasses()
    {
        using var play = new Play();
        // At x 50 the hidden wall is hidden and its overlay shown; at x 53 they swap and the side
        // door opens, hiding the front wall.
        WalkTo(play.NewGame(), 50).Do("wait 0.5s");
        Assert.Equal("0", play.Fact("tilemap HiddenWall"));
        Assert.Equal("1", play.Fact("tilemap HiddenWallOverlay"));

        WalkTo(play, 53).Do("wait 0.5s");
        Assert.Equal("1", play.Fact("tilemap HiddenWall"));
        Assert.Equal("0", play.Fact("tilemap HiddenWallOverlay"));
        Assert.Equal("open", play.Fact("house"));
        Assert.Equal("0", play.Fact("tilemap FrontWall"));
        Assert.Equal("1", play.Fact("tilemap OuterWall"));

        // At x 56.8 the door closes and the front and outer walls swap back.
        WalkTo(play, 56.8f).Do("wait 0.5s");
        Assert.Equal("close", play.Fact("house"));
        Assert.Equal("1", play.Fact("tilemap FrontWall"));
        Assert.Equal("0", play.Fact("tilemap OuterWall"));
        play.NoErrors();
    }

    [Fact]
    public void VillagersAndCreaturesMoveByThemselvesAndThePetBarksSitsAndStands()
    {
        using var play = new Play();
        ToGrid2(play.NewGame());
        Assert.Equal("Flower3", play.Fact("flowers"));
        var idler = new System.Collections.Generic.HashSet<string>();
        // Forty samples five apart give the idler time to show both its states.
        for (var i = 0; i < 40; i++) idler.Add(play.Do("wait 5").Fact("idler"));
        Assert.Equal(new[] { "still", "wave" }, idler.OrderBy(state => state));

        // The dog at x 112 barks on the first talk, sits on the next and stands on the one after.
        Talk(play, 112, "wait 5");
        Assert.Equal("Bark at 1", play.Fact("effects"));
        Assert.Equal("bark, layer idle", play.Fact("dog"));
        play.Do("press Z", "wait 1s");
        Assert.Equal("sit, layer sitIdle", play.Fact("dog"));
        play.Do("press Z", "wait 1s");
        Assert.Equal("stand, layer idle", play.Fact("dog"));

        // A speed of 3 lets the greeter cover more than 1.5 units toward lower x during the walk
        // and the two-second wait.
        GameObject.Find("Greeter").GetComponent<NPC>().Speed = 3;
        var greeter = Number(play.Fact("greeter"));
        WalkTo(play, 115).Do("wait 2s");
        Assert.True(Number(play.Fact("greeter")) < greeter - 1.5f, play.Fact("greeter"));

        var pacer = new System.Collections.Generic.List<float>();
        var wanderer = new System.Collections.Generic.HashSet<string>();
        // Sixteen samples half a second apart: the pacer must move more than 0.5 units while
        // staying between 122.5 and 127.5, and the wanderer must show more than one state.
        for (var i = 0; i < 16; i++)
        {
            pacer.Add(Number(play.Do("wait 0.5s").Fact("pacer")));
            wanderer.Add(play.Fact("wanderer"));
        }

        Assert.True(pacer.Max() - pacer.Min() > 0.5f, string.Join(" ", pacer));
        Assert.All(pacer, x => Assert.InRange(x, 122.5f, 127.5f));
        Assert.True(wanderer.Count > 1);

        var butterfly = play.Fact("butterfly");
        // Coming close to the rabbit sends it past x 133.3 and changes the butterfly; once the
        // hero walks away it returns to about 133.
        WalkTo(play, 132.7f).Do("wait 0.5s");
        Assert.True(Number(play.Fact("rabbit")) > 133.3f, play.Fact("rabbit"));
        Assert.NotEqual(butterfly, play.Fact("butterfly"));
        play.Do("hold Left 30", "wait 3s");
        Assert.Equal(133f, Number(play.Fact("rabbit")), 1);
        play.NoErrors();
    }

    [Fact]
    public void AMapChangeCompletesItsEventAndFreesTheHeroOnlyAfterTheTransition()
    {
        using var play = new Play();
        // After one second the "Surveyor" event still runs and holds the hero, so holding Right
        // leaves it at 104.
        Talk(play.NewGame(), 34, "wait 1s");
        Assert.Equal("Surveyor", play.Fact("events running"));
        play.Do("hold Right 30");
        Assert.Equal(104f, play.HeroX);
        play.Do("wait 1.5s");
        Assert.Null(play.Fact("events running"));
        // Once the event ends, the File data structure's WorldSurveyor entry reads 0 and the hero
        // can walk again.
        Assert.Equal(0, DataManager.Instance.DataStructures.FindByName("File")["WorldSurveyor"]);
        play.Do("hold Right 30");
        Assert.True(play.HeroX > 106f);

        // An EventManager built on the spot runs a system-triggered warp to Grid2 with no screen
        // transition; the menu's sixth entry then reaches Title.
        var instant = new GameObject("Instant").AddComponent<EventManager>();
        instant.EventCollection = Events.Collection("Instant", Events.Page("Instant", ExecutionTrigger.SystemTrigger,
            Events.E<ChangeMapEvent>(e => (e.NewMapName, e.NewGridName, e.WarpToObjectName, e.ScreenTransitionType) = ("Map", "Grid2", "Grid2Entrance", ScreenTransitionType.None))));
        instant.RunEvents(ExecutionTrigger.SystemTrigger);
        play.Do("wait 1s", "press M", "wait 1s", "press Down", "press Down", "press Down", "press Down", "press Down", "press Enter", "press Enter", "wait 3s");
        Assert.Equal("Title", play.Fact("scene"));
        play.NoErrors();
    }

    [Fact]
    public void ObjectStatesAreAppliedAgainAfterTheSceneIsLoaded()
    {
        using var play = new Play();
        Talk(play.NewGame(), 38);
        Assert.Equal("off", play.Fact("banner"));
        // Reloading the village through TransitionManager puts the hero at 0 and keeps the banner
        // off.
        TransitionManager.Instance.LoadLevel("GalanorVillage", ScreenTransitionType.Fade);
        play.Do("wait 3s");
        Assert.Equal(0f, play.HeroX);
        Assert.Equal("off", play.Fact("banner"));
        play.NoErrors();
    }

    [Fact]
    public void TheCameraStaysInsideTheBoundsOfEachMap()
    {
        using var play = new Play();
        ToGrid2(play.NewGame());
        WalkTo(play, 101);
        // At the grid's left edge the camera holds at about 108.89 instead of following to 101,
        // and at the right edge at about 131.11.
        Assert.Equal(108.8889f, Number(play.Fact("camera")), 1);
        WalkTo(play, 139);
        Assert.Equal(131.1111f, Number(play.Fact("camera")), 1);
        Talk(play, 106, "wait 3s");
        WalkTo(play, 58);
        // Back in the first grid the right bound holds the camera at about 51.11.
        Assert.Equal(51.1111f, Number(play.Fact("camera")), 1);
        play.NoErrors();
    }

    /// <summary>
    /// In the second row 1280 by 720 is centred in 1366 by 768 at (1366-1280)/2 = 43 and
    /// (768-720)/2 = 24; the last row centres 640 by 360 in 700 by 400 at 30, 20.
    /// </summary>
    [Theory]
    [InlineData(1280, 720, false, false, 0, 0, 1280, 720)]
    [InlineData(1366, 768, false, false, 43, 24, 1280, 720)]
    [InlineData(1366, 768, true, false, 0, 0, 0, 0)]
    [InlineData(1366, 768, false, true, 0, 0, 320, 180)]
    [InlineData(700, 400, false, false, 30, 20, 640, 360)]
    public void TheScreenshotCameraCropsOrStretchesToWholeMultiplesOfTheReferenceResolution(
        int width, int height, bool stretchFill, bool upscaleRT, int x, int y, int rectWidth, int rectHeight)
    {
        using var play = new Play();
        var sync = GameObject.Find("/Cameras").transform.Find("ScreenshotCamera").GetComponent<CameraSync>();
        var pixelPerfect = Camera.main.GetComponent<PixelPerfectCamera>();
        pixelPerfect.stretchFill = stretchFill;
        pixelPerfect.upscaleRT = upscaleRT;
        // Calls the private CalculateCameraProperties with the screen size by reflection, then
        // reads the private pixelRect it sets.
        typeof(CameraSync).GetMethod("CalculateCameraProperties", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sync, new object[] { width, height });
        var rect = (Rect)typeof(CameraSync).GetField("pixelRect", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sync);
        Assert.Equal(new Rect(x, y, rectWidth, rectHeight), rect);
    }
}
