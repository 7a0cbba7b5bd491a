/*
 * Builds the demo's second set of world content in code and then reads that content back as text
 * facts. Build empties the tracked table and runs five builders in a fixed order; each creates
 * villagers whose talks are event pages, plus triggers, tilemaps, animated objects and components
 * whose fields are set by name. Every object worth reporting goes through Track, which stores it
 * in the shared table that AddFacts later walks to describe banners, animators, tilemap alphas and
 * positions. RegisterResources registers prefabs under the same "Prefabs/Backgrounds/" path that
 * Background loads from.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Tilemaps;
using static Build;
using static Events;

/// <summary>
/// GalanorVillage's world: sound, map changes, cameras, day and night, world objects and the
/// villagers' own behaviours. The event villagers stand 2 units apart from x 30 (talk to each
/// again to run its next page); the map's second grid (x 100..140) holds the villagers that move
/// by themselves, the creatures, the pet and the way to the end of the demo.
/// </summary>
public static class WorldObjects
{
    /// <summary>
    /// Key to object for everything AddFacts reports; tilemaps are keyed "tilemap &lt;name&gt;",
    /// all others by a plain name that AddFacts matches in its switch.
    /// </summary>
    private static readonly Dictionary<string, GameObject> tracked = new Dictionary<string, GameObject>();

    private static GameObject Background(string name) => Resources.Load<GameObject>("Prefabs/Backgrounds/" + name);

    public static void RegisterResources()
    {
        foreach (var name in new[] { "Forest", "Mountains" })
        {
            // foreach gives each pass its own name variable, so each registered asset builds the
            // background for its own name.
            Resources.Register("Prefabs/Backgrounds/" + name, Engine.CreateAsset(() => Village.Background(name, null)));
        }

        // The returned clips are not kept; only the Art.Clip calls themselves are made here.
        foreach (var music in new[] { "Festival", "Highlands", "Harbor" }) Art.Clip(music, "Music");
    }

    public static void Build()
    {
        // Cleared first so a second Build does not keep entries for objects from the previous one.
        tracked.Clear();
        SoundAndMaps();
        CameraAndWorld();
        PlayerChanges();
        Walls();
        Grid2();
    }

    // ---- event assets ----

    /// <summary>
    /// The pages of one villager, one per talk in turn: page i runs while File variable
    /// "World&lt;name&gt;" is i (page 0 has no condition) and sets it to the next page's number.
    /// </summary>
    private static GameObject Talker(string name, float x, params BaseEvent[][] talks)
    {
        // One File variable per villager, e.g. "WorldBard", holds the number of the page to run
        // next.
        var variable = "World" + name;
        var pages = talks.Select((events, i) =>
        {
            // The variable wraps round: with three talks page 0 sets 1, page 1 sets 2 and page 2
            // sets 0, so the fourth talk starts over; with one talk (0 + 1) % 1 is 0 and the value
            // stays 0.
            var next = Var("File", variable, VariableOperation.Set, (i + 1) % talks.Length);
            // The variable step is appended after the talk's own events, so it comes last in each
            // page's list.
            var all = events.Append(next).ToArray();
            // Page 0 has no condition; every later page i needs the variable to equal i and uses
            // ExecutionType.Infinite.
            return i == 0
                ? Page(name + i, ExecutionTrigger.Interaction, all)
                : Page(name + i, ExecutionTrigger.Interaction, Variable("File", variable, VariableComparisonOperation.Equals, i), ExecutionType.Infinite, all);
        }).ToArray();
        // Every talker stands at y 0.75, the same height used by the movers and the triggers
        // below.
        return Villager(name, new Vector3(x, 0.75f, 0), Collection(name, pages));
    }

    private static BaseEvent[] Talk(params BaseEvent[] events) => events;

    /// <summary>
    /// A null clip name leaves Clip null, which the volume and stop events use; channel picks
    /// ambience source 1 to 3 and defaults to 0.
    /// </summary>
    private static SoundEvent Sound(SoundEventType type, string clip = null, float volume = 1f, int channel = 0) =>
        E<SoundEvent>(e => { e.SoundEventType = type; e.Clip = clip == null ? null : Art.Clip(clip); e.Volume = volume; e.AmbientChannel = channel; });

    /// <summary>
    /// The map name is always "Map"; scene stays null unless given, as only the Waymarker passes
    /// one.
    /// </summary>
    private static ChangeMapEvent MapChange(string grid, string warpTo, string background, string music, ScreenTransitionType transition, string scene = null) =>
        E<ChangeMapEvent>(e =>
        {
            e.NewSceneName = scene;
            e.NewMapName = "Map";
            e.NewGridName = grid;
            e.WarpToObjectName = warpTo;
            e.ShowBackground = true;
            e.ParallaxBackgrounds = new List<GameObject> { Background(background) };
            e.NewBGMusic = Art.Clip(music);
            e.ScreenTransitionType = transition;
        });

    private static ModifyPlayerEvent ModifyPlayer(PlayerWearingArmorState armour = PlayerWearingArmorState.NoChange, SwitchToPlayerState state = SwitchToPlayerState.NoChange, bool cg = false) =>
        E<ModifyPlayerEvent>(e => { e.WearingArmor = armour; e.PlayerState = state; e.ShowCGControlsOnly = cg; });

    /// <summary>
    /// Every animation event built here targets the object at "/Juggler".
    /// </summary>
    private static AnimationEvent Animate(AnimationAction action, string name = null, bool wait = false, string value = null) =>
        E<AnimationEvent>(e => { e.AnimationAction = action; e.AnimationName = name; e.ObjectPath = "/Juggler"; e.WaitForFinish = wait; e.VariableValue = value; });

    /// <summary>
    /// Stores and returns the object, so calls can be nested; a repeated key replaces the earlier
    /// object.
    /// </summary>
    private static GameObject Track(string key, GameObject gameObject) => tracked[key] = gameObject;

    /// <summary>
    /// The alpha goes into the tilemap colour and is what AddFacts reports; 0 makes an overlay
    /// start invisible.
    /// </summary>
    private static GameObject Tilemap(string name, Transform parent, Vector3 position, float alpha = 1f)
    {
        var tilemap = Obj(name, parent, position, typeof(Tilemap));
        tilemap.GetComponent<Tilemap>().color = new Color(1, 1, 1, alpha);
        return Track("tilemap " + name, tilemap);
    }

    /// <summary>
    /// Every collider made here is a trigger, so it senses the hero without blocking it.
    /// </summary>
    private static BoxCollider2D Trigger(GameObject gameObject, Vector2 size, Vector2 offset = default)
    {
        var box = gameObject.AddComponent<BoxCollider2D>();
        box.size = size;
        box.offset = offset;
        box.isTrigger = true;
        return box;
    }

    /// <summary>
    /// The object must already have an Animator; its controller is replaced by a new one named
    /// after the object, starting in defaultState.
    /// </summary>
    private static RuntimeAnimatorController Controller(GameObject gameObject, string defaultState)
    {
        var controller = new RuntimeAnimatorController(gameObject.name) { defaultState = defaultState };
        gameObject.GetComponent<Animator>().runtimeAnimatorController = controller;
        return controller;
    }

    // ---- x 30..58 ----

    /// <summary>Sound: the bard plays, turns down and stops; the music trigger; the map changes.</summary>
    private static void SoundAndMaps()
    {
        // Talk one starts music, a sound effect and ambience on channels 1 to 3 at 0.8, 0.6 and
        // 0.4; talk two turns music to 0.5 and effects to 0.3; talk three stops music and all
        // three channels.
        Talker("Bard", 30,
            Talk(Sound(SoundEventType.PlayBGMusic, "Festival"), Sound(SoundEventType.PlaySFX, "Lute"),
                Sound(SoundEventType.PlayAmbientMusic, "Wind", 0.8f, 1), Sound(SoundEventType.PlayAmbientMusic, "Birds", 0.6f, 2),
                Sound(SoundEventType.PlayAmbientMusic, "River", 0.4f, 3)),
            Talk(Sound(SoundEventType.ChangeBGVolume, volume: 0.5f), Sound(SoundEventType.ChangeSFXVolume, volume: 0.3f)),
            Talk(Sound(SoundEventType.StopBGMusic), Sound(SoundEventType.StopAmbientMusic, channel: 1),
                Sound(SoundEventType.StopAmbientMusic, channel: 2), Sound(SoundEventType.StopAmbientMusic, channel: 3)));

        // The Waymarker's map change in the second grid warps the hero back to this point.
        Obj("ReturnPoint", null, new Vector3(31, 0.75f, 0));
        // Reaches Grid2 through an event, while EastGate below does the same through a trigger
        // component.
        Talker("Surveyor", 34, Talk(MapChange("Grid2", "Grid2Entrance", "Mountains", "Highlands", ScreenTransitionType.Fade)));

        var musicTrigger = Obj("HarborMusic", null, new Vector3(57, 0.75f, 0));
        Trigger(musicTrigger, new Vector2(1, 1.5f));
        // Stands at x 57, so the hero passes the harbor music trigger before reaching the east
        // gate at 59.5.
        Add<ChangeMusicTrigger>(musicTrigger, ("NewTrack", Art.Clip("Harbor")));

        var eastGate = Obj("EastGate", null, new Vector3(59.5f, 0.75f, 0));
        Trigger(eastGate, new Vector2(1.5f, 1.5f));
        // Sets the ChangeMap fields by name to the same map, grid, warp point, background and
        // music as the Surveyor's event, with no transition given.
        Add<ChangeMap>(eastGate,
            ("NewMapName", "Map"), ("NewGridName", "Grid2"), ("WarpToObjectName", "Grid2Entrance"), ("ShowBackground", true),
            ("ParallaxBackgrounds", new List<GameObject> { Background("Mountains") }), ("NewBGMusic", Art.Clip("Highlands")));
    }

    /// <summary>Camera, day and night, object changes, parallax, the timeline and the animation events.</summary>
    private static void CameraAndWorld()
    {
        // Talk one shakes for 1 s, then 2 s in parallel, then stops the camera following; talk two
        // makes it follow "/Calen" again.
        Talker("Lookout", 32,
            Talk(E<CameraShakeEvent>(e => e.ShakeDuration = 1f), E<CameraShakeEvent>(e => { e.ShakeDuration = 2f; e.RunInParallel = true; }),
                E<CameraChangeFollower>(e => e.CameraChangeFollowerEventType = CameraChangeFollowerEventType.StopFollowing)),
            Talk(E<CameraChangeFollower>(e => { e.CameraChangeFollowerEventType = CameraChangeFollowerEventType.StartFollowing; e.TargetPath = "/Calen"; })));

        Talker("Lamplighter", 36,
            Talk(E<DayNightEvent>(e => e.DayNightChangeType = DayNightChangeType.ChangeNight)),
            Talk(E<DayNightEvent>(e => e.DayNightChangeType = DayNightChangeType.ChangeDay)));

        Talker("Steward", 38,
            Talk(E<ObjectChangeEvent>(e => { e.ObjectName = "/Banner"; e.ObjectChangeEventType = ObjectChangeEventType.Disable; }),
                E<ModifyObjectAlphaEvent>(e => { e.ObjectPath = "/Ruin"; e.ModifyObjectAlphaEventType = ModifyObjectAlphaEventType.FadeTileMapOut; })),
            Talk(E<ObjectChangeEvent>(e => { e.ObjectName = "/Banner"; e.ObjectChangeEventType = ObjectChangeEventType.Enable; }),
                E<ModifyObjectAlphaEvent>(e => { e.ObjectPath = "/Ruin"; e.ModifyObjectAlphaEventType = ModifyObjectAlphaEventType.FadeTileMapIn; })));
        // The Steward's events change "/Banner" by path, and AddFacts reports it as on or off from
        // activeSelf.
        var banner = Track("Banner", Obj("Banner", null, new Vector3(38.5f, 3, 0), typeof(SpriteRenderer)));
        Obj("Cloth", banner.transform, typeof(SpriteRenderer));
        // The Steward's fades change this tilemap's alpha, reported as "tilemap Ruin", starting
        // from 1.
        Tilemap("Ruin", null, new Vector3(39, 1, 0));

        // Local helper so each parallax event names its background and loads it through
        // Background.
        ParallaxChangeEvent Parallax(ParallaxChangeEventType type, string name) =>
            E<ParallaxChangeEvent>(e => { e.ParallaxChangeEventType = type; e.ParallaxBackground = Background(name); });
        Talker("Painter", 40,
            Talk(Parallax(ParallaxChangeEventType.Set, "Mountains"), Parallax(ParallaxChangeEventType.Disable, "Forest")),
            Talk(Parallax(ParallaxChangeEventType.Enable, "Forest"), Parallax(ParallaxChangeEventType.Remove, "Mountains")));

        // AddFacts reports the director's state, which the Stagehand's start and stop change.
        Track("Stage", Obj("Stage", null, new Vector3(42.5f, 1, 0), typeof(PlayableDirector)));
        // Besides starting the timeline, talk one fires the Juggler's interaction events through
        // its event manager.
        Talker("Stagehand", 42,
            Talk(E<TimelineEvent>(e => { e.Action = TimelineAction.Start; e.TimelinePath = "/Stage"; }),
                E<EventManagerTriggerEvent>(e => { e.EventManagerPath = "/Juggler"; e.ExecutionTrigger = ExecutionTrigger.Interaction; })),
            Talk(E<TimelineEvent>(e => { e.Action = TimelineAction.Stop; e.TimelinePath = "/Stage"; })));

        // The juggler waits for the juggle clip to end, then sets a bool, changes layer, stops and bows.
        var juggler = Track("Juggler", Talker("Juggler", 44,
            Talk(Animate(AnimationAction.Play, "juggle", wait: true), Animate(AnimationAction.SetAnimationBool, "happy", value: "true"),
                Animate(AnimationAction.ChangeAnimationLayer, "Juggling"), Animate(AnimationAction.Play, "bow")),
            Talk(Animate(AnimationAction.Stop), Animate(AnimationAction.SetAnimationBool, "happy", value: "false"))));
        // The juggle clip lasts 1 s, does not loop and fires "OnAnimationFinished" at 1 s;
        // AnimationCallback is added to receive it, and "bow" lasts 0.5 s.
        Add<AnimationCallback>(juggler);
        juggler.GetComponent<Animator>().runtimeAnimatorController
            .AddClip("juggle", 1f, false, (1f, "OnAnimationFinished")).AddClip("bow", 0.5f)
            .AddParameter("happy", AnimatorControllerParameterType.Bool).AddLayer("Juggling");
    }

    /// <summary>Armour (the hero's layers and the portrait), kneeling and the CG controls.</summary>
    private static void PlayerChanges()
    {
        Talker("Tailor", 46,
            Talk(ModifyPlayer(armour: PlayerWearingArmorState.On)),
            Talk(ModifyPlayer(armour: PlayerWearingArmorState.Off)));

        // Portrait parts sit under their own canvas, given 0f as its last argument.
        var canvas = Common.Canvas("PortraitCanvas", null, 0f);
        var portrait = Track("Portrait", Obj("CalenPortrait", canvas.transform, typeof(RectTransform)));
        // Twelve parts, armour and tunic; AddFacts decides "armour" or "tunic" from ArmorTop
        // alone.
        var parts = new[] { "ArmorTop", "ArmorBelt", "ArmorBoots", "ArmorPauldron", "ArmorSword", "ArmorLeftArm", "ArmorRightArm", "TunicTop", "TunicBelt", "TunicBoots", "TunicLeftArm", "TunicRightArm" };
        // Each part becomes a child object and is passed as the updater field of the same name.
        Add<CalenPortraitUpdater>(portrait, parts.Select(part => (part, (object)Obj(part, portrait.transform, typeof(RectTransform)))).ToArray());

        // Kneel, stand with Up; then the CG controls while the hero kneels, and stand again.
        Talker("Priest", 48,
            Talk(ModifyPlayer(state: SwitchToPlayerState.Kneel)),
            Talk(ModifyPlayer(cg: true), ModifyPlayer(state: SwitchToPlayerState.Kneel, cg: true), E<DelayEvent>(e => e.DelayTime = "00:00:01.5"),
                ModifyPlayer(state: SwitchToPlayerState.Idle)));
    }

    /// <summary>A hidden wall at x 50 and a house (x 51..56) whose side door opens on the left.</summary>
    private static void Walls()
    {
        // The wall tilemap carries a 1 x 1.5 trigger; its overlay is a second tilemap at the same
        // position starting at alpha 0.
        var wall = Tilemap("HiddenWall", null, new Vector3(50, 0.75f, 0));
        Trigger(wall, new Vector2(1, 1.5f));
        Add<HiddenWallEffect>(wall, ("overlayMap", Tilemap("HiddenWallOverlay", null, new Vector3(50, 0.75f, 0), 0f).GetComponent<Tilemap>()));

        // House at x 53.5, y 1.5; its Animator state is what AddFacts reports.
        var house = Track("House", Obj("House", null, new Vector3(53.5f, 1.5f, 0), typeof(Animator)));
        // Starts in "closed", a 1 s loop; "open" and "close" last 0.3 s and do not loop.
        Controller(house, "closed").AddClip("closed", 1f, true).AddClip("open", 0.3f).AddClip("close", 0.3f);
        var front = Tilemap("FrontWall", house.transform, Vector3.zero);
        // The outer wall starts at alpha 0, the front wall at 1.
        var outer = Tilemap("OuterWall", house.transform, Vector3.zero, 0f);
        // Outside: width 5 centred on the house, world x 51 to 56; inside: width 3.5 shifted 0.25,
        // x 52 to 55.5; y offset -0.75 puts both centres at y 0.75, the hero's height.
        foreach (var (location, width, x) in new[] { (SideDoorTriggerLocation.OutsideRoom, 5f, 0f), (SideDoorTriggerLocation.InsideRoom, 3.5f, 0.25f) })
        {
            // Named from the enum, e.g. "OutsideRoomTrigger".
            var trigger = Obj(location + "Trigger", house.transform);
            Trigger(trigger, new Vector2(width, 1.5f), new Vector2(x, -0.75f));
            Add<SideDoorTrigger>(trigger, ("triggerLocation", location));
        }
        Add<SideDoor>(house,
            ("doorDirection", SideDoorDirection.Left), ("doorOpenAnimation", "open"), ("doorCloseAnimation", "close"),
            ("roomHidingTileMap", front.transform), ("outerRoomHidingTileMap", outer.transform));
    }

    // ---- the second grid, x 100..140 ----

    private static void Grid2()
    {
        // An empty grid name with scene "GalanorVillage" and the warp object "ReturnPoint" at x 31
        // take the hero back to the first part of the village.
        Talker("Waymarker", 106, Talk(MapChange(string.Empty, "ReturnPoint", "Forest", "ED_-_Town2", ScreenTransitionType.FadeQuick, "GalanorVillage")));
        // Sets a System variable, not a File one, then forwards to the end.
        Talker("Herald", 108, Talk(
            Var("System", "MartasApple", VariableOperation.Set, 1),
            E<ForwardToEndEvent>()));

        // Waves now and then: the timer starts the animator, the clip's end stops it.
        var idler = Track("Idler", Villager("Idler", new Vector3(110, 0.75f, 0), null, NPCMovementType.FixedAnimate));
        // The 0.5 s wave clip calls "StopAnimator" at its end, so between waves the animator is
        // off and AddFacts says "still".
        idler.GetComponent<Animator>().runtimeAnimatorController.AddClip("wave", 0.5f, false, (0.5f, "StopAnimator"));
        // The timer field names "wave" with a delay of 1.5.
        Add<AnimationTimer>(idler, ("AnimationName", "wave"), ("delayTime", 1.5f));

        Pet(112);
        // Area from 114 to 120 becomes a trigger centred at 117, 6 wide; the Pacer's 122 to 128 is
        // centred at 125, also 6 wide.
        Mover("Greeter", 118, NPCMovementType.Approach, 114, 120);
        Mover("Pacer", 125, NPCMovementType.Boundary, 122, 128);
        // No area is given, so areaTo equals areaFrom (0) and no area is made.
        Mover("Wanderer", 130, NPCMovementType.Random);

        // Each creature's fields go to its behaviour on the Sense child; both return to their
        // start.
        Creature<RunAwayBehavior>("Rabbit", new Vector3(133, 0.5f, 0), "run",
            ("runAwayAnimation", "run"), ("runAwayTime", 1.5f), ("returnToStart", true), ("speed", 2f));
        Creature<FloatAroundBehavior>("Butterfly", new Vector3(136, 2.5f, 0), "flutter",
            ("floatingAnimation", "flutter"), ("floatAroundTime", 2f), ("returnToStart", true), ("speed", 1f));

        // Children at local x -1, 0 and 1 lie at world x 137, 138 and 139; AddFacts lists the
        // names of the active ones.
        var flowers = Obj("Flowers", null, new Vector3(138, 0.25f, 0));
        var points = new[] { -1f, 0f, 1f }.Select((x, i) => Obj("Flower" + (i + 1), flowers.transform, new Vector3(x, 0, 0), typeof(SpriteRenderer)).transform).ToArray();
        Add<RandomSpawnPoint>(flowers, ("spawnPoints", points));
        Track("Flowers", flowers);
    }

    /// <summary>
    /// Random movers walk at 0.5, all others at 1.
    /// </summary>
    private static void Mover(string name, float x, NPCMovementType movement, float areaFrom = 0, float areaTo = 0)
    {
        var villager = Track(name, Villager(name, new Vector3(x, 0.75f, 0), null, movement));
        var npc = villager.GetComponent<NPC>();
        npc.Speed = movement == NPCMovementType.Random ? 0.5f : 1f;
        // An area is made only when areaTo is greater than areaFrom; it is 3 high, centred at y 1.
        if (areaTo > areaFrom)
        {
            var area = Obj(name + "Area", null, new Vector3((areaFrom + areaTo) / 2, 1, 0));
            npc.MovementArea = Trigger(area, new Vector2(areaTo - areaFrom, 3));
        }
    }

    /// <summary>A creature whose behaviour sits on a child, sensing the hero, as the behaviours expect.</summary>
    private static void Creature<T>(string name, Vector3 position, string moving, params (string, object)[] fields) where T : Component
    {
        // Tracked, so it is reported by position while within 20 units of the camera.
        var creature = Track(name, Obj(name, null, position, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Animator)));
        // Gravity scale 0 keeps the creature at its set height.
        creature.GetComponent<Rigidbody2D>().gravityScale = 0;
        creature.GetComponent<SpriteRenderer>().sprite = Art.Sprite(name, 8, 8);
        // Idle lasts 0.5 s and stops the animator at its end, and the timer restarts it; the
        // moving clip loops.
        Controller(creature, "idle").AddClip("idle", 0.5f, false, (0.5f, "StopAnimator")).AddClip(moving, 0.5f, true);
        Add<AnimationTimer>(creature, ("AnimationName", "idle"), ("delayTime", 2f));
        // The behaviour goes on a 1 x 1 trigger child, not on the creature itself.
        var sense = Obj("Sense", creature.transform);
        Trigger(sense, new Vector2(1, 1));
        Add<T>(sense, fields);
    }

    /// <summary>The pet: Interact barks, then sits, then stands.</summary>
    private static void Pet(float x)
    {
        var dog = Track("Dog", Obj("Dog", null, new Vector3(x, 0.5f, 0), typeof(SpriteRenderer), typeof(Animator), typeof(AnimationCallback)));
        Trigger(dog, new Vector2(1, 1));
        var controller = Controller(dog, "idle");
        // The default layers are cleared, so "idle" is layer 0 and "sitIdle" layer 1, which is the
        // order Layer reads them in.
        controller.layers.Clear();
        controller.AddLayer("idle").AddLayer("sitIdle")
            .AddClip("idle", 0.5f, false, (0.5f, "StopAnimator")).AddClip("sitIdle", 0.5f, false, (0.5f, "StopAnimator"))
            .AddClip("sit", 0.5f, false, (0.5f, "OnAnimationFinished")).AddClip("stand", 0.5f, false, (0.5f, "OnAnimationFinished"));
        // The same timer is handed to SampleBehavior so it can act on it.
        var timer = Add<AnimationTimer>(dog, ("AnimationName", "idle"), ("delayTime", 2f));
        Add<SampleBehavior>(dog,
            ("animator", dog.GetComponent<Animator>()), ("animationCallback", dog.GetComponent<AnimationCallback>()),
            ("animationTimer", timer), ("sampleVoice", Art.Clip("Bark")), ("EmoteDisplay", Emote("EmoteTalk")));
    }

    // ---- the screen as text ----

    private static string F(float value) => value.ToString("0.####", CultureInfo.InvariantCulture);

    private static string At(Vector3 position) => $"({F(position.x)}, {F(position.y)})";

    /// <summary>
    /// The first layer with weight above 0 in index order; null when every weight is 0.
    /// </summary>
    private static string Layer(Animator animator) =>
        Enumerable.Range(0, animator.layerCount).Where(i => animator.GetLayerWeight(i) > 0).Select(i => animator.runtimeAnimatorController.layers[i]).FirstOrDefault();

    public static void AddFacts(Dictionary<string, string> facts, Player hero)
    {
        var camera = Camera.main;
        // The true argument also finds a virtual camera on an inactive child.
        var vcam = camera != null ? camera.GetComponentInChildren<CinemachineVirtualCamera>(true) : null;
        // Says "following" only when that camera is enabled and has a Follow target; otherwise
        // "still".
        if (camera != null) facts["camera"] = At(camera.transform.position) + (vcam != null && vcam.enabled && vcam.Follow != null ? " following " + vcam.Follow.name : " still");
        var perlin = vcam != null ? vcam.GetComponent<CinemachineBasicMultiChannelPerlin>() : null;
        // No key while the amplitude is 0, so the fact exists only during a shake.
        if (perlin != null && perlin.m_AmplitudeGain > 0) facts["camera shake"] = F(perlin.m_AmplitudeGain);

        var volume = Object.FindObjectOfType<Volume>();
        if (volume != null) facts["day/night"] = F(volume.weight);
        var effects = SoundManager.Instance != null ? SoundManager.Instance.efxSource : null;
        if (effects != null && effects.isPlaying) facts["effects"] = $"{effects.clip.name} at {F(effects.volume)}";

        // Each child of this object is a background whose children are its layers.
        var parallax = GameObject.Find("ParallaxBackgrounds");
        if (parallax != null)
        {
            // E.g. "Mountains Far 3.5 Near 7; Forest off", with an inactive background shown as
            // "off".
            facts["parallax"] = string.Join("; ", parallax.transform.Cast<Transform>().Select(background =>
                background.name + (background.gameObject.activeSelf ? " " + string.Join(" ", background.Cast<Transform>().Select(layer => $"{layer.name} {F(layer.position.x)}")) : " off")));
        }

        foreach (var (key, gameObject) in tracked)
        {
            // A destroyed object compares equal to null in Unity, so stale entries are skipped.
            if (!gameObject) continue;
            // Named keys and tilemaps are matched first and reported at any distance; only the
            // objects left over pass the 20-unit camera check.
            var fact = key switch
            {
                "Banner" => gameObject.activeSelf ? "on" : "off",
                "Stage" => gameObject.GetComponent<PlayableDirector>().state.ToString(),
                "Juggler" => $"{gameObject.GetComponent<Animator>().CurrentClip}, happy {gameObject.GetComponent<Animator>().GetBool("happy")}, layer {gameObject.GetComponent<NPC>().CustomAnimationLayer}",
                "Portrait" => gameObject.transform.Find("ArmorTop").gameObject.activeSelf ? "armour" : "tunic",
                "House" => gameObject.GetComponent<Animator>().CurrentClip,
                "Idler" => gameObject.GetComponent<Animator>().enabled ? gameObject.GetComponent<Animator>().CurrentClip : "still",
                "Dog" => $"{Get<SampleAction>(gameObject.GetComponent<SampleBehavior>(), "sampleLastAction")}, layer {Layer(gameObject.GetComponent<Animator>())}",
                "Flowers" => string.Join(" ", gameObject.transform.Cast<Transform>().Where(flower => flower.gameObject.activeSelf).Select(flower => flower.name)),
                _ when key.StartsWith("tilemap ") => F(gameObject.GetComponent<Tilemap>().color.a),
                // A moving character is told only while it is near the camera.
                _ when camera == null || Mathf.Abs(gameObject.transform.position.x - camera.transform.position.x) > 20f => null,
                _ => At(gameObject.transform.position),
            };
            // Null means out of range or no camera, so no key is written.
            if (fact == null) continue;
            // Tilemap keys keep their case, e.g. "tilemap Ruin"; the others are lowercased, so
            // "Juggler" becomes "juggler".
            facts[key.StartsWith("tilemap ") ? key : key.ToLowerInvariant()] = fact;
        }

        if (hero != null && hero.Animator != null) facts["hero layer"] = Layer(hero.Animator);
    }
}
