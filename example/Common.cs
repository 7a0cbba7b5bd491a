using System.Collections.Generic;
using GameScripts.EventManagers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering;
using UnityEngine.U2D;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The parts every scene shares: the kept managers of the title scene, the cameras, the event
/// system, day and night, the on-screen controls and the menu object with its screens.
/// </summary>
public static class Common
{
    public static GameObject Canvas(string name, Transform parent, float alpha = 1f)
    {
        var canvas = Obj(name, parent, typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
        canvas.GetComponent<CanvasGroup>().alpha = alpha;
        return canvas;
    }

    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        var panel = Obj(name, parent, typeof(RectTransform));
        panel.SetActive(active);
        return panel;
    }

    public static Text Label(Transform parent, string name, string text)
    {
        var label = Obj(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A button with a text child and a persistent onClick call, as a scene stores it.</summary>
    public static Button Button(Transform parent, string name, string text, Object target = null, string method = null, object argument = null)
    {
        var button = Obj(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        if (text != null) Label(button.transform, "Text", text);
        if (target != null) button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    /// <summary>The managers that live on from the title scene: data, sound, transitions, debug.</summary>
    public static void KeptManagers()
    {
        Add<DataManager>(Obj("DataManager"));

        var sound = Obj("SoundManager");
        AudioSource Source(string name) => Obj(name, sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        var music = Source("Music");
        music.loop = true;
        music.clip = Resources.Load<AudioClip>("Sound/Music/Title");
        Add<SoundManager>(sound,
            ("musicSource", music),
            ("efxSource", Source("Effects")),
            ("ambient1Source", Source("Ambience1")),
            ("ambient2Source", Source("Ambience2")),
            ("ambient3Source", Source("Ambience3")));

        var transition = Obj("TransitionManager");
        var transitions = Obj("Transitions", transition.transform, typeof(Animator), typeof(AnimationCallback));
        transitions.GetComponent<Animator>().runtimeAnimatorController = Art.Transitions();
        Panel("ScreenOverlay", transitions.transform, false);
        var radialWipe = Panel("RadialWipe", transition.transform);
        Add<TransitionManager>(transition, ("RadialWipeObject", radialWipe));

        var debug = Obj("DebugManager");
        var debugCanvas = Obj("DebugCanvas", debug.transform, typeof(RectTransform), typeof(Canvas));
        debugCanvas.GetComponent<Canvas>().enabled = false;
        var debugText = Label(debugCanvas.transform, "DebugText", "Debug overlay");
        Add<DebugManager>(debug, ("debugCanvas", debugCanvas.GetComponent<Canvas>()), ("debugText", debugText));
    }

    /// <summary>The main camera (pixel perfect) and the screenshot camera that follows it.</summary>
    public static GameObject Cameras()
    {
        var cameras = Obj("Cameras");
        var main = Obj("Main Camera", cameras.transform, new Vector3(0, 0, -10), typeof(Camera), typeof(PixelPerfectCamera));
        main.tag = "MainCamera";
        var pixelPerfect = main.GetComponent<PixelPerfectCamera>();
        pixelPerfect.assetsPPU = 16;
        pixelPerfect.refResolutionX = 320;
        pixelPerfect.refResolutionY = 180;
        pixelPerfect.cropFrameX = true;
        pixelPerfect.cropFrameY = true;
        var screenshot = Obj("ScreenshotCamera", cameras.transform, typeof(Camera));
        Add<CameraSync>(screenshot, ("mainCamera", main.GetComponent<Camera>()), ("pixelPerfectCamera", pixelPerfect));
        screenshot.SetActive(false);
        return main;
    }

    public static EventSystem EventSystem()
    {
        var eventSystem = Obj("EventSystem", null, typeof(EventSystem), typeof(InputSystemUIInputModule));
        Add<InputDelay>(eventSystem,
            ("EventSystem", eventSystem.GetComponent<EventSystem>()),
            ("InputModule", eventSystem.GetComponent<InputSystemUIInputModule>()),
            ("Delay", 0.25f));
        return eventSystem.GetComponent<EventSystem>();
    }

    public static void DayNight()
    {
        var dayNight = Obj("DayNightManager", null, typeof(Volume));
        Add<DayNightManager>(dayNight, ("globalVolume", dayNight.GetComponent<Volume>()));
    }

    /// <summary>The on-screen controls: a movement set and an event set on one canvas.</summary>
    public static void OnScreenControls()
    {
        var osc = Obj("OSCManager");
        var canvas = Canvas("OSCCanvas", osc.transform);
        canvas.GetComponent<Canvas>().sortingOrder = 100;
        GameObject Control(string name, string text) => Button(canvas.transform, name, text).gameObject;
        Add<OSCManager>(osc,
            ("oscCanvas", canvas.GetComponent<Canvas>()),
            ("oscCanvasGroup", canvas.GetComponent<CanvasGroup>()),
            ("DPad", Control("DPad", "[Arrows]")),
            ("ButtonJump", Control("ButtonJump", "[Jump]")),
            ("ButtonRun", Control("ButtonRun", "[Run]")),
            ("ButtonInteract", Control("ButtonInteract", "[Interact]")),
            ("ButtonMenu", Control("ButtonMenu", "[Menu]")),
            ("ButtonConfirm", Control("ButtonConfirm", "[Confirm]")),
            ("ButtonCancel", Control("ButtonCancel", "[Cancel]")));
    }

    /// <summary>
    /// The menu object: the in-game menu, items, save and load, settings, help and credits, the
    /// yes-or-no box and the quit options, with the managers that drive them.
    /// </summary>
    public static GameObject Menu()
    {
        var menu = Obj("Menu");
        var menuManager = Add<MenuManager>(menu);
        var saveManager = Add<SaveManager>(menu);
        var inventoryManager = Add<InventoryManager>(menu);
        var settingsManager = Add<SettingsManager>(menu);
        var helpManager = Add<HelpManager>(menu);
        var yesNoManager = Add<YesNoManager>(menu);
        Add<ScreenshotManager>(menu);
        Add<EventManager>(menu);
        var proxy = Add<TransitionProxy>(menu);

        // The menu's canvas starts shown with every screen inactive: the title's settings screen
        // shows on it without a fade.
        var canvas = Canvas("MenuCanvas", menu.transform);

        var inGameMenu = Panel("InGameMenu", canvas.transform, false);
        var itemsButton = Button(inGameMenu.transform, "Items", "Items", menuManager, nameof(MenuManager.DisplayItemsScreen));
        Button(inGameMenu.transform, "Save", "Save", menuManager, nameof(MenuManager.DisplaySaveLoadScreen), true);
        Button(inGameMenu.transform, "Load", "Load", menuManager, nameof(MenuManager.DisplaySaveLoadScreen), false);
        Button(inGameMenu.transform, "Settings", "Settings", menuManager, nameof(MenuManager.DisplaySettingsScreen));
        Button(inGameMenu.transform, "Help", "Help", menuManager, nameof(MenuManager.DisplayHelpScreen));
        Button(inGameMenu.transform, "Quit", "Quit", menuManager, nameof(MenuManager.DisplayQuitOptionsScreen));
        foreach (Transform button in inGameMenu.transform)
        {
            Add<SelectableCallback>(button.gameObject, ("OnSelectCallback", new UnityEngine.Events.UnityEvent<BaseEventData>()))
                .OnSelectCallback.AddPersistentListener(menuManager, nameof(MenuManager.PlayMenuSound1));
        }

        var playTime = Panel("PlayTime", canvas.transform, false);
        Label(playTime.transform, "Timer", string.Empty);

        var quitOptions = Panel("QuitOptions", canvas.transform, false);
        var returnToTitle = Button(quitOptions.transform, "ReturnToTitle", "Return to title", proxy, nameof(TransitionProxy.ReturnToTitle));
        Button(quitOptions.transform, "QuitGame", "Quit game", menuManager, nameof(MenuManager.QuitGame));

        Set(menuManager, "canvasGroup", canvas.GetComponent<CanvasGroup>());
        Set(menuManager, "inGameMenuScreen", inGameMenu);
        Set(menuManager, "itemsButton", itemsButton.gameObject);
        Set(menuManager, "playTimeScreen", playTime);
        Set(menuManager, "quitOptionsScreen", quitOptions);
        Set(menuManager, "returnToTitleButton", returnToTitle.gameObject);

        ItemsScreens(canvas.transform, inventoryManager);
        SaveScreen(canvas.transform, saveManager);
        SettingsScreen(canvas.transform, settingsManager);

        var helpCanvas = Canvas("HelpCanvas", menu.transform, 0f);
        var help = Panel("HelpScreen", helpCanvas.transform, false);
        Label(help.transform, "Text", "Arrows move, Space jumps, X runs, Z talks, M opens the menu.");
        var credits = Panel("CreditsScreen", helpCanvas.transform, false);
        Label(credits.transform, "Text", "Credits: the game's makers.");
        Set(helpManager, "helpCanvasGroup", helpCanvas.GetComponent<CanvasGroup>());
        Set(helpManager, "helpScreen", help);
        Set(helpManager, "creditsScreen", credits);

        var yesNoCanvas = Canvas("YesNoCanvas", menu.transform, 0f);
        yesNoManager.CanvasGroup = yesNoCanvas.GetComponent<CanvasGroup>();
        yesNoManager.YesNoContext = Label(yesNoCanvas.transform, "Question", string.Empty);
        yesNoManager.YesButton = Button(yesNoCanvas.transform, "Yes", "Yes", yesNoManager, nameof(YesNoManager.YesSelected)).gameObject;
        Button(yesNoCanvas.transform, "No", "No", yesNoManager, nameof(YesNoManager.NoSelected));
        return menu;
    }

    private static void ItemsScreens(Transform canvas, InventoryManager inventoryManager)
    {
        var items = Panel("Items", canvas, false);
        var list = Panel("ItemList", items.transform);
        var scrollbar = Obj("Scrollbar", items.transform, typeof(RectTransform), typeof(Scrollbar));
        var itemName = Label(items.transform, "ItemName", string.Empty);
        var description = Label(items.transform, "ItemDescription", string.Empty);
        var itemImage = Obj("ItemImage", items.transform, typeof(RectTransform), typeof(Image));

        var template = Button(items.transform, "SlotTemplate", null);
        template.gameObject.SetActive(false);
        var quantity = Obj("Quantity", template.transform, typeof(RectTransform), typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
        var thumbnail = Obj("Thumbnail", template.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        var slot = Add<InventorySlot>(template.gameObject,
            ("itemDescriptionText", description),
            ("itemImage", itemImage.GetComponent<Image>()),
            ("itemQuantity", quantity),
            ("itemNameText", itemName),
            ("itemThumbnail", thumbnail),
            ("itemScrollbarObject", scrollbar),
            ("inventoryManager", inventoryManager));
        template.onClick.AddPersistentListener(slot, nameof(InventorySlot.PickItem));

        var options = Panel("ItemOptions", canvas, false);
        var use = Button(options.transform, "Use", "Use", inventoryManager, nameof(InventoryManager.ItemUse));
        var hold = Button(options.transform, "Hold", "Hold", inventoryManager, nameof(InventoryManager.ItemHoldOrPutAway));
        var drop = Button(options.transform, "Drop", "Drop", inventoryManager, nameof(InventoryManager.ItemDrop));

        Set(inventoryManager, "blankInventorySlot", template.gameObject);
        Set(inventoryManager, "dropOptionButton", drop.gameObject);
        Set(inventoryManager, "holdOptionButton", hold.gameObject);
        Set(inventoryManager, "inventoryItemsList", list);
        Set(inventoryManager, "itemDescriptionText", description);
        Set(inventoryManager, "itemImage", itemImage);
        Set(inventoryManager, "itemNameText", itemName);
        Set(inventoryManager, "itemOptionsScreen", options);
        Set(inventoryManager, "itemsScreen", items);
        Set(inventoryManager, "useItemButton", use.gameObject);
        Set(inventoryManager, "noItemsMessage", "You carry nothing.");
        inventoryManager.CannotUseItemEventCollection = Resources.Load<EventCollection>("Events/CannotUse");
        inventoryManager.CannotDropItemEventCollection = Resources.Load<EventCollection>("Events/CannotDrop");
    }

    private static void SaveScreen(Transform canvas, SaveManager saveManager)
    {
        var saveLoad = Panel("SaveLoad", canvas, false);
        var scrollRect = Add<ScrollRect>(saveLoad, ("horizontal", false), ("vertical", true));
        var content = Panel("Slots", saveLoad.transform);
        var scrollbar = Obj("Scrollbar", saveLoad.transform, typeof(RectTransform), typeof(Scrollbar));
        var frame = Panel("LoadImageFrame", canvas, false);
        var preview = Obj("Preview", frame.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        var slots = new List<GameObject>();
        for (var slot = 1; slot <= 3; slot++)
        {
            var button = Button(content.transform, "Slot" + slot, $"Slot {slot}: empty", saveManager, nameof(SaveManager.SelectSlot), slot);
            Add<ButtonLoadImage>(button.gameObject, ("backgroundImage", preview));
            Add<ScrollableItem>(button.gameObject, ("contentObject", content), ("scrollbarObject", scrollbar), ("scrollRectObject", scrollRect));
            slots.Add(button.gameObject);
        }

        Set(saveManager, "includeScreenshot", true);
        Set(saveManager, "loadImage", preview);
        Set(saveManager, "loadImageFrame", frame);
        Set(saveManager, "saveLoadScreen", saveLoad);
        Set(saveManager, "slotButtons", slots);
    }

    /// <summary>Rows of text-speed and volume buttons, named as SettingsManager finds them.</summary>
    private static void SettingsScreen(Transform canvas, SettingsManager settingsManager)
    {
        var settings = Panel("Settings", canvas, false);
        var background = Panel("Background", settings.transform);
        Label(background.transform, "Heading", "Settings");

        Button[] Row(string groupName, string buttonName, string key, int count, System.Func<int, string> label)
        {
            var group = Obj(groupName, background.transform, typeof(RectTransform), typeof(SettingsGroup));
            var buttons = new Button[count];
            for (var value = 0; value < count; value++) buttons[value] = Button(group.transform, buttonName + value, label(value));
            for (var value = 0; value < count; value++)
            {
                Add<SettingsValue>(buttons[value].gameObject,
                    ("SettingsKey", key),
                    ("ValueToSet", value),
                    ("previousButton", value > 0 ? buttons[value - 1] : null),
                    ("nextButton", value < count - 1 ? buttons[value + 1] : null));
            }

            return buttons;
        }

        var speeds = Row("TextSpeedButtons", "TextSpeed", "GlobalTextSpeed", 3, value => new[] { "Slow", "Normal", "Fast" }[value]);
        var volumes = Row("VolumeButtons", "VolumeButton", "GlobalVolume", 11, value => (value * 10) + "%");
        var speedGroup = speeds[0].GetComponentInParent<SettingsGroup>();
        var volumeGroup = volumes[0].GetComponentInParent<SettingsGroup>();
        speedGroup.NextGroup = volumeGroup;
        volumeGroup.PreviousGroup = speedGroup;
        Set(speedGroup, "defaultSelection", speeds[1]);
        Set(volumeGroup, "defaultSelection", volumes[10]);

        Set(settingsManager, "mainMenuCanvasGroup", canvas.GetComponent<CanvasGroup>());
        Set(settingsManager, "defaultSelectedVolume", volumes[10].gameObject);
        Set(settingsManager, "defaultTextSpeed", speeds[1].gameObject);
        Set(settingsManager, "settingsScreen", settings);
    }
}
