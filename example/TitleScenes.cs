/*
 * Builds the title screen, the disclaimer and the end-of-demo screen in code. Title first sets up
 * the kept managers, cameras, event system, day-night cycle, on-screen controls and menu. It then
 * adds a canvas of buttons, each wired by method name to a TransitionProxy or to one of the menu's
 * managers. Disclaimer and EndDemo both go through Notice, which makes one text and one button
 * calling ReturnToTitle.
 */
using UnityEngine;
using UnityEngine.UI;
using static Build;
using static Common;

/// <summary>The title scene, the disclaimer and the end of the demo.</summary>
public static class TitleScenes
{
    public static void Title()
    {
        KeptManagers();
        Cameras();
        var eventSystem = EventSystem();
        DayNight();
        OnScreenControls();
        var menu = Menu();

        var canvas = Canvas("TitleCanvas", null);
        var proxy = Add<TransitionProxy>(canvas);
        Label(canvas.transform, "Heading", "Title screen");
        var buttons = Panel("Buttons", canvas.transform);
        var helpManager = menu.GetComponent<GameScripts.EventManagers.HelpManager>();
        var newGame = Button(buttons.transform, "NewGame", "New Game", proxy, nameof(TransitionProxy.StartGame));
        // New Game gets a DisableButtonOnClick component as well as its StartGame listener.
        Add<DisableButtonOnClick>(newGame.gameObject);
        Button(buttons.transform, "Load", "Load", menu.GetComponent<MenuManager>(), nameof(MenuManager.DisplayLoadScreen));
        Button(buttons.transform, "Settings", "Settings", menu.GetComponent<SettingsManager>(), nameof(SettingsManager.DisplaySettingsScreen), true);
        Button(buttons.transform, "Help", "Help", helpManager, nameof(helpManager.DisplayHelpScreen));
        Button(buttons.transform, "Credits", "Credits", helpManager, nameof(helpManager.DisplayCreditsScreen));
        Button(buttons.transform, "Disclaimer", "Disclaimer", proxy, nameof(TransitionProxy.ShowDisclaimer));
        Button(buttons.transform, "Quit", "Quit", proxy, nameof(TransitionProxy.QuitGame));
        // With New Game as the first selected object, keyboard and pad navigation start on it.
        eventSystem.firstSelectedGameObject = newGame.gameObject;

        var titleManager = Obj("TitleScreenManager");
        // The apple sprite sits under the title manager, and its own canvas holds a caption label.
        var apple = Obj("MartasApple", titleManager.transform, typeof(SpriteRenderer));
        apple.GetComponent<SpriteRenderer>().sprite = Art.Sprite("MartasApple");
        Label(Canvas("AppleCanvas", apple.transform).transform, "Caption", "An apple sits on the sill.");
        // TitleScreenManager receives the apple object through its field named "MartasApple".
        Add<TitleScreenManager>(titleManager, ("MartasApple", apple));
    }

    public static void Disclaimer() =>
        Notice("DisclaimerCanvas", "This demo is a work of fiction: its characters and places are made up.", "Back", "Back to title");

    public static void EndDemo()
    {
        var back = Notice("EndDemoCanvas", "Thank you for playing the demo.", "ReturnToTitle", "Return to title");
        // EndDemoAutoRun gets the return button as its ReturnToTitleButton. A hero is also built
        // at the origin of this scene.
        Add<EndDemoAutoRun>(Obj("EndDemoAutoRun"), ("ReturnToTitleButton", back.gameObject));
        Hero.Build(new Vector3(0, 0, 0));
    }

    /// <summary>A camera, an event system and a text with a button back to the title.</summary>
    private static Button Notice(string canvasName, string text, string buttonName, string buttonText)
    {
        Cameras();
        var eventSystem = EventSystem();
        var canvas = Canvas(canvasName, null);
        var proxy = Add<TransitionProxy>(canvas);
        Label(canvas.transform, "Text", text);
        var back = Button(canvas.transform, buttonName, buttonText, proxy, nameof(TransitionProxy.ReturnToTitle));
        // Each notice selects its only button first, so a submit input acts on it without
        // navigating.
        eventSystem.firstSelectedGameObject = back.gameObject;
        return back;
    }
}
