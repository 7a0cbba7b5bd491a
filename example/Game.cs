using UnityEngine;

/// <summary>Registers the game's scenes and assets with the engine stand-in.</summary>
public static class Game
{
    public static void Register()
    {
        Art.RegisterResources();
        Villagers.RegisterResources();
        WorldObjects.RegisterResources();
        Engine.RegisterScene("Title", TitleScenes.Title);
        Engine.RegisterScene("GalanorVillage", Village.Build);
        Engine.RegisterScene("EndDemoScene", TitleScenes.EndDemo);
        Engine.RegisterScene("DisclaimerScene", TitleScenes.Disclaimer);
    }
}
