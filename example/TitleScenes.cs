using UnityEngine;
using UnityEngine.EventSystems;
using static Build;
using static Common;

/// <summary>The title scene, the disclaimer and the end of the demo.</summary>
public static class TitleScenes
{
    public static void Title()
    {
        KeptManagers();
        SceneBasics();

        var canvas = Canvas("TitleCanvas", null);
        var proxy = Add<TransitionProxy>(canvas);
        Label(canvas.transform, "Heading", "Title screen");
        var buttons = Panel("Buttons", canvas.transform);
        var menuObject = FindBuilt("Menu");
        var newGame = Button(buttons.transform, "NewGame", "New Game", proxy, nameof(TransitionProxy.StartGame));
        Add<DisableButtonOnClick>(newGame.gameObject);
        Button(buttons.transform, "Load", "Load", menuObject.GetComponent<MenuManager>(), nameof(MenuManager.DisplayLoadScreen));
        Button(buttons.transform, "Settings", "Settings", menuObject.GetComponent<SettingsManager>(), nameof(SettingsManager.DisplaySettingsScreen), true);
        Button(buttons.transform, "Help", "Help", menuObject.GetComponent<GameScripts.EventManagers.HelpManager>(), nameof(GameScripts.EventManagers.HelpManager.DisplayHelpScreen));
        Button(buttons.transform, "Credits", "Credits", menuObject.GetComponent<GameScripts.EventManagers.HelpManager>(), nameof(GameScripts.EventManagers.HelpManager.DisplayCreditsScreen));
        Button(buttons.transform, "Disclaimer", "Disclaimer", proxy, nameof(TransitionProxy.ShowDisclaimer));
        Button(buttons.transform, "Quit", "Quit", proxy, nameof(TransitionProxy.QuitGame));
        FindBuilt("EventSystem").GetComponent<EventSystem>().firstSelectedGameObject = newGame.gameObject;

        var titleManager = Obj("TitleScreenManager");
        var apple = Obj("MartasApple", titleManager.transform, typeof(SpriteRenderer));
        apple.GetComponent<SpriteRenderer>().sprite = Art.Sprite("MartasApple");
        Label(Canvas("AppleCanvas", apple.transform).transform, "Caption", "An apple sits on the sill.");
        Add<TitleScreenManager>(titleManager, ("MartasApple", apple));
    }

    public static void Disclaimer()
    {
        Cameras();
        EventSystem();
        var canvas = Canvas("DisclaimerCanvas", null);
        var proxy = Add<TransitionProxy>(canvas);
        Label(canvas.transform, "Text", "This is a fan-made demo. Characters and places are fictional.");
        var back = Button(canvas.transform, "Back", "Back to title", proxy, nameof(TransitionProxy.ReturnToTitle));
        FindBuilt("EventSystem").GetComponent<EventSystem>().firstSelectedGameObject = back.gameObject;
    }

    public static void EndDemo()
    {
        Cameras();
        EventSystem();
        var canvas = Canvas("EndDemoCanvas", null);
        var proxy = Add<TransitionProxy>(canvas);
        Label(canvas.transform, "Text", "Thank you for playing the demo.");
        var back = Button(canvas.transform, "ReturnToTitle", "Return to title", proxy, nameof(TransitionProxy.ReturnToTitle));
        FindBuilt("EventSystem").GetComponent<EventSystem>().firstSelectedGameObject = back.gameObject;
        Add<EndDemoAutoRun>(Obj("EndDemoAutoRun"), ("ReturnToTitleButton", back.gameObject));
        Hero.Build(new Vector3(0, 0, 0));
    }

    /// <summary>Objects of the scene being built are not active yet, so they are found by walking the roots.</summary>
    public static GameObject FindBuilt(string name)
    {
        foreach (var gameObject in Object.FindObjectsOfType<GameObject>(true))
        {
            if (gameObject.name == name && gameObject.transform.parent == null) return gameObject;
        }

        return null;
    }
}
