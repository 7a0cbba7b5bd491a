/*
 * Assembles the village scene in code. Build runs in order: cameras, event system, day-night
 * cycle, on-screen controls and menu, then the map colliders and the hero at height 0.75. Next
 * come a camera rig following the hero, the parallax backgrounds, the UI managers that events
 * drive and a chest, and last the villagers and world objects. Each manager method builds a canvas
 * hierarchy and hands its parts to a component by field name through Add, so those strings must
 * match that component's fields. The menu built early is reused later, since the play timer finds
 * its text inside it.
 */
using Cinemachine;
using GameScripts.EventManagers;
using UnityEngine;
using UnityEngine.UI;
using static Build;
using static Common;

/// <summary>
/// GalanorVillage: cameras, the map with ground, a slope and a ladder, the parallax backgrounds,
/// the hero and the UI managers that events use. Villagers and world objects are added by
/// Villagers.Build.
/// </summary>
public static class Village
{
    public static void Build()
    {
        var camera = Cameras();
        EventSystem();
        DayNight();
        OnScreenControls();
        var menu = Menu();

        Map();
        var hero = Hero.Build(new Vector3(0, 0.75f, 0));
        CameraRig(camera, hero);
        Backgrounds();
        Managers(menu);
        Chest();
        Villagers.Build();
        WorldObjects.Build();
    }

    /// <summary>
    /// Creates a BoxCollider2D centred at center with the given size. It goes on the Ground layer
    /// unless ground is false, as it is for the ladder.
    /// </summary>
    private static GameObject Box(string name, Transform parent, Vector2 center, Vector2 size, bool ground = true)
    {
        var box = Obj(name, parent, center, typeof(BoxCollider2D));
        box.GetComponent<BoxCollider2D>().size = size;
        if (ground) box.layer = LayerMask.NameToLayer("Ground");
        return box;
    }

    /// <summary>
    /// The points are in the new object's local space. A trigger polygon reports overlaps instead
    /// of blocking movement.
    /// </summary>
    private static PolygonCollider2D Polygon(string name, Transform parent, bool trigger, params Vector2[] points)
    {
        var polygon = Obj(name, parent, typeof(PolygonCollider2D)).GetComponent<PolygonCollider2D>();
        polygon.points = points;
        polygon.isTrigger = trigger;
        return polygon;
    }

    /// <summary>
    /// Ground from x -20 to 60 with its top at 0, a slope rising from x 10 to a plateau at height 2
    /// from x 14, a ladder at x -6 up to a ledge; a second grid of the map far to the right.
    /// </summary>
    private static void Map()
    {
        var map = Obj("Map");
        // Boundaries is a trigger rectangle from x -20 to 60 and from y -5 to 20, matching the
        // ground's width. Grid2 is nested under it and covers x 100 to 140.
        var boundaries = Polygon("Boundaries", map.transform, true, new Vector2(-20, -5), new Vector2(-20, 20), new Vector2(60, 20), new Vector2(60, -5));
        Polygon("Grid2", boundaries.transform, true, new Vector2(100, -5), new Vector2(100, 20), new Vector2(140, 20), new Vector2(140, -5));
        // An 80 by 1 box centred at (20, -0.5) spans x -20 to 60, with its top at y 0.
        Box("Ground", map.transform, new Vector2(20, -0.5f), new Vector2(80, 1));
        // The triangle (10,0), (14,2), (14,0) rises 2 units over 4. It is moved to the Ground
        // layer by hand because Polygon does not set a layer.
        var slope = Polygon("Slope", map.transform, false, new Vector2(10, 0), new Vector2(14, 2), new Vector2(14, 0));
        slope.gameObject.layer = LayerMask.NameToLayer("Ground");
        // The Plateau, centred at (18, 1) with size 8 by 2, spans x 14 to 22 and y 0 to 2, so its
        // top meets the slope's peak at x 14.
        Box("Plateau", map.transform, new Vector2(18, 1), new Vector2(8, 2));
        // The Ledge spans x -11 to -7, with its top at y 3.
        Box("Ledge", map.transform, new Vector2(-9, 2.75f), new Vector2(4, 0.5f));
        // The ladder spans x -6.5 to -5.5 and y 0 to 5. It is off the Ground layer and is a
        // trigger, so it blocks nothing and its overlaps reach LadderTrigger on the same object.
        var ladder = Box("Ladder", map.transform, new Vector2(-6, 2.5f), new Vector2(1, 5), false);
        ladder.GetComponent<BoxCollider2D>().isTrigger = true;
        Add<LadderTrigger>(ladder);
        // The second grid's ground spans x 100 to 140 with its top at 0. Grid2Entrance marks x 104
        // at 0.75, the same height the hero starts at.
        Box("Grid2Ground", map.transform, new Vector2(120, -0.5f), new Vector2(40, 1));
        Obj("Grid2Entrance", map.transform, new Vector3(104, 0.75f, 0));
    }

    private static void CameraRig(GameObject camera, GameObject hero)
    {
        // CameraBoundaryUpdater is told to use "Map" with an empty grid name. It starts with one
        // parallax state for the Forest background that Backgrounds builds.
        Add<CameraBoundaryUpdater>(camera, ("TilemapName", "Map"), ("GridName", string.Empty))
            .CurrentParallaxBGs.Add(new ParallaxState { ParallaxObjectName = "Forest" });
        // The virtual camera follows the hero. Its Perlin noise component goes to
        // CameraEffectsManager as shakeEffector, and the camera itself goes in as gameCamera.
        var vcam = Obj("CM vcam1", camera.transform, typeof(CinemachineVirtualCamera), typeof(CinemachineConfiner), typeof(CinemachineBasicMultiChannelPerlin));
        vcam.GetComponent<CinemachineVirtualCamera>().Follow = hero.transform;
        Add<CameraRoundPosition>(vcam);
        Add<CameraEffectsManager>(camera,
            ("gameCamera", vcam.GetComponent<CinemachineVirtualCamera>()),
            ("shakeEffector", vcam.GetComponent<CinemachineBasicMultiChannelPerlin>()));
    }

    /// <summary>A background whose two layers scroll at their own speeds, and a scrolling quad.</summary>
    public static GameObject Background(string name, Transform parent)
    {
        var background = Obj(name, parent);
        // The Far layer gets a ParallaxSpeed of 0.8 and the Near layer 0.4. Each sprite is named
        // background plus layer, for example "ForestFar" at 640 by 180.
        foreach (var (layer, speed) in new[] { ("Far", 0.8f), ("Near", 0.4f) })
        {
            var layerObject = Obj(layer, background.transform, typeof(SpriteRenderer));
            layerObject.GetComponent<SpriteRenderer>().sprite = Art.Sprite(name + layer, 640, 180);
            Add<ParallaxEffect>(layerObject, ("ParallaxSpeed", speed), ("StartPosition", 0f));
        }

        return background;
    }

    private static void Backgrounds()
    {
        var parallax = Obj("ParallaxBackgrounds");
        Background("Forest", parallax.transform);
        // The clouds sit at the scene root, not under ParallaxBackgrounds, and scroll only along
        // x.
        var clouds = Obj("Clouds", null, typeof(MeshRenderer));
        Add<QuadScroller>(clouds, ("SpeedX", 1f), ("SpeedY", 0f));
    }

    /// <summary>
    /// A chest by the start that gives two apples and a sword once per game and starts chapter 1.
    /// </summary>
    private static void Chest()
    {
        // The items are loaded by path, so they resolve only once something is registered at
        // Items/Apple and Items/Sword, as Villagers.RegisterResources does. The page's last step
        // sets File's CurrentChapter variable to 1.
        var chest = Events.Thing("Chest", new Vector3(-3, 0.5f, 0), Events.Collection("Chest", Events.Page("Open", ExecutionTrigger.Interaction, null, ExecutionType.RunOnlyOnce,
            Events.E<ItemManipulationEvent>(e => { e.Item = Resources.Load<Item>("Items/Apple"); e.Quantity = 2; }),
            Events.E<ItemManipulationEvent>(e => { e.Item = Resources.Load<Item>("Items/Sword"); e.Quantity = 1; }),
            Events.Var("File", "CurrentChapter", VariableOperation.Set, 1))), Events.Emote("EmoteLook"));
        chest.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Chest", 16, 16);
    }

    private static void Managers(GameObject menu)
    {
        Dialog();
        Conversation();
        Messages();
        Choices();
        // The timer text is found inside the menu at MenuCanvas/PlayTime/Timer, so Menu must have
        // built that path before this runs.
        Add<PlayTimeManager>(Obj("PlayTimeManager"),
            ("TimerText", menu.transform.Find("MenuCanvas/PlayTime/Timer").GetComponent<Text>()),
            ("IncrementTimer", true));
        Add<MovementManager>(Obj("MovementManager"));
        Add<UIObjectsManager>(Obj("UIObjectsManager"));

        var viewport = Canvas("Viewport", null);
        var equipped = Obj("EquippedItem", viewport.transform, typeof(RectTransform), typeof(Image));
        // The equipped-item image starts inactive. ViewportManager receives both it and the
        // viewport's CanvasGroup.
        equipped.SetActive(false);
        Add<ViewportManager>(viewport, ("canvasGroup", viewport.GetComponent<CanvasGroup>()), ("EquippedItemImage", equipped.GetComponent<Image>()));

        // Out of the hero's way: the collider is only for the pointer's click.
        var debugActivator = Obj("DebugActivator", null, new Vector3(0, -20), typeof(RectTransform), typeof(Image), typeof(BoxCollider2D));
        // As a trigger, the collider still receives pointer hits but never blocks anything
        // physically.
        debugActivator.GetComponent<BoxCollider2D>().isTrigger = true;
        Add<DebugActivator>(debugActivator);
    }

    private static void Dialog()
    {
        var manager = Obj("DialogManager");
        var canvas = Canvas("DialogCanvas", manager.transform, 0f);
        var box = Obj("DialogBox", canvas.transform, typeof(RectTransform));
        // The dialog box is 200 by 80, and the bubble image inside it lays out the text
        // vertically. DialogManager receives one sprite for each of the four bubble types.
        box.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 80);
        var bubble = Obj("Bubble", box.transform, typeof(RectTransform), typeof(Image), typeof(VerticalLayoutGroup));
        var text = Label(bubble.transform, "DialogText", string.Empty);
        Add<DialogManager>(manager,
            ("canvasGroup", canvas.GetComponent<CanvasGroup>()),
            ("dialogBox", box.transform),
            ("dialogBoxImage", bubble.GetComponent<Image>()),
            ("dialogText", text),
            ("dialogTalkImage", Art.Sprite("BubbleSpeech")),
            ("dialogThoughtImage", Art.Sprite("BubbleThought")),
            ("dialogShoutImage", Art.Sprite("BubbleShout")),
            ("dialogWhisperImage", Art.Sprite("BubbleWhisper")));
    }

    private static void Conversation()
    {
        var manager = Obj("ConversationManager");
        var canvas = Canvas("ConversationCanvas", manager.transform, 0f);
        var overlay = Obj("Overlay", canvas.transform, typeof(RectTransform));
        var slot = 0;
        // Creates one slot per ConversationLocation name in declaration order, spaced 160 apart on
        // x: the first at 0, the second at 160, and so on. The slots are named after the enum
        // names, which AddFacts later reports as portrait keys.
        foreach (var location in System.Enum.GetNames(typeof(ConversationLocation)))
        {
            Obj(location, overlay.transform, new Vector3(160 * slot++, 0, 0), typeof(RectTransform));
        }

        var bubble = Obj("DialogBubble", canvas.transform, typeof(RectTransform), typeof(CanvasGroup));
        // The bubble starts fully transparent and the advance hint starts hidden.
        bubble.GetComponent<CanvasGroup>().alpha = 0;
        var speaker = Label(bubble.transform, "Speaker", string.Empty);
        var text = Label(bubble.transform, "Text", string.Empty);
        var advance = Label(bubble.transform, "Advance", "(Enter)").gameObject;
        advance.SetActive(false);
        Add<ConversationManager>(manager,
            ("canvasGroup", canvas.GetComponent<CanvasGroup>()),
            ("dialogAdvanceObject", advance),
            ("dialogBubbleGroup", bubble.GetComponent<CanvasGroup>()),
            ("dialogSpeakerText", speaker),
            ("dialogText", text));
    }

    private static void Messages()
    {
        var manager = Obj("GeneralMessageManager");
        var canvas = Canvas("MessageCanvas", manager.transform, 0f);
        var general = Panel("GeneralMessage", canvas.transform, false);
        var generalText = Label(general.transform, "Text", string.Empty);
        var image = Panel("Image", canvas.transform, false);
        var imageDisplay = Obj("Display", image.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        var obtained = Panel("ItemObtained", canvas.transform, false);
        var obtainedText = Label(obtained.transform, "Text", string.Empty);
        var obtainedImage = Obj("Thumbnail", obtained.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        var obtainedQuantity = Label(obtained.transform, "Quantity", string.Empty);
        var narration = Panel("Narration", canvas.transform, false);
        var narrationText = Label(narration.transform, "Text", string.Empty);
        // The four screens are general message, image, item obtained and narration. Each has its
        // own text or image parts, and all of them go to one GeneralMessageManager.
        Add<GeneralMessageManager>(manager,
            ("canvasGroup", canvas.GetComponent<CanvasGroup>()),
            ("dialogText", generalText),
            ("generalMessageScreen", general),
            ("imageDisplay", imageDisplay),
            ("imageScreen", image),
            ("itemObtainedScreen", obtained),
            ("itemObtainedText", obtainedText),
            ("itemObtainedImage", obtainedImage),
            ("itemObtainedQuantityText", obtainedQuantity),
            ("narrationScreen", narration),
            ("narrationText", narrationText));
    }

    private static void Choices()
    {
        var manager = Obj("ChoiceManager");
        var canvas = Canvas("ChoiceCanvas", manager.transform, 0f);
        var screen = Obj("Choices", canvas.transform, typeof(RectTransform));
        var list = Obj("ChoiceList", screen.transform, typeof(RectTransform));
        var scrollbar = Obj("Scrollbar", screen.transform, typeof(RectTransform), typeof(Scrollbar));
        // The choice slot is a hidden button used as a template. Its ChoiceSlot points back to the
        // manager and to the scrollbar.
        var template = Button(canvas.transform, "ChoiceTemplate", string.Empty);
        template.gameObject.SetActive(false);
        var choiceManager = Add<ChoiceManager>(manager,
            ("blankChoiceSlot", template.gameObject),
            ("choiceCanvas", canvas.GetComponent<Canvas>()),
            ("canvasGroup", canvas.GetComponent<CanvasGroup>()),
            ("choicesList", list),
            ("choicesScreen", screen));
        var slot = Add<ChoiceSlot>(template.gameObject,
            ("choiceManager", choiceManager),
            ("choiceScrollbarObject", scrollbar),
            ("choiceText", template.GetComponentInChildren<Text>(true)));
        // The click listener is stored by method name and targets the template's own ChoiceSlot.
        template.onClick.AddPersistentListener(slot, nameof(ChoiceSlot.SelectChoice));
    }
}
