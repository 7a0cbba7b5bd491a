/*
 * Drives a fresh game from its title screen by key presses and clicks through Play, and checks the
 * scene, music, hero state and position, menu texts, play time, title extras and on-screen
 * controls. Several tests compare hero position and state before and after a wait to show when
 * control is given or taken away. Some quit and Restart in the same folder to show that data
 * survives.
 */
using System.IO;
using Xunit;

/// <summary>
/// The start from the title screen, moving the hero, the menu, play time, the title's extras and
/// the debug and on-screen controls, each driven with keys.
/// </summary>
public class StartTests
{
    [Fact]
    public void NewGameFadesIntoTheVillageWithTheTownMusicAndFreesTheHeroAfterTheFade()
    {
        using var play = new Play();
        Assert.Equal("New Game", play.Text("/NewGame/Text"));
        // At 1.2s the village and its music are up, but holding Right leaves x at 0. The hero
        // moves only after the extra 2s wait.
        play.Do("wait 1s", "press Enter", "wait 1.2s");
        Assert.Equal("GalanorVillage", play.Fact("scene"));
        Assert.StartsWith("ED_-_Town2", play.Fact("music"));
        play.Do("hold Right 20");
        Assert.Equal(0f, play.HeroX);
        play.Do("wait 2s", "hold Right 30");
        Assert.True(play.HeroX > 2f);
        play.NoErrors();
    }

    [Fact]
    public void DisclaimerAndBackAndQuitWritesTheSystemData()
    {
        using var play = new Play();
        // Five Downs on the title reach the disclaimer, and six reach Quit. Quitting writes
        // gamesavesystem.dat to the save folder.
        play.Do("wait 1s", "press Down", "press Down", "press Down", "press Down", "press Down", "press Enter", "wait 3s");
        Assert.Equal("DisclaimerScene", play.Fact("scene"));
        play.Do("wait 1s", "press Enter", "wait 3s");
        Assert.Equal("Title", play.Fact("scene"));
        play.Do("wait 1s", "press Down", "press Down", "press Down", "press Down", "press Down", "press Down", "press Enter");
        Assert.True(play.Session.Quit);
        Assert.True(File.Exists(Path.Combine(play.DataPath, "gamesavesystem.dat")));
    }

    [Fact]
    public void TheHeroWalksBothWaysRunsSkidsJumpsLandsClimbsAndWalksTheSlope()
    {
        using var play = new Play();
        play.NewGame().Do("hold Right 30");
        Assert.Contains("facing Right", play.Fact("hero"));
        play.Do("hold Left 10");
        Assert.Contains("facing Left", play.Fact("hero"));

        // Holding X while moving gives run. Releasing leads to runStop after 6 steps, then to
        // idle.
        play.Do("hold Left X 40");
        Assert.Equal("run", play.HeroState);
        play.Do("wait 6");
        Assert.Equal("runStop", play.HeroState);
        play.Do("wait 30");
        Assert.Equal("idle", play.HeroState);
        play.Do("hold Left X 10", "hold X 2", "hold Left X 10");
        Assert.Equal("run", play.HeroState);
        play.Do("hold Right X 20", "hold X Space 1");
        // Holds Right with X for at most 60 single steps until the state returns to run after the
        // turn and jump, so a slow turn does not fail the test early.
        for (var step = 0; step < 60 && play.HeroState != "run"; step++) play.Do("hold Right X 1");
        play.Do("wait 2");
        Assert.Equal("run", play.HeroState);
        play.Do("wait 1s", "hold Right Space 5");
        Assert.Equal("inAir", play.HeroState);
        play.Do("wait 1s");

        // Five steps after Space the hero is still in the air and above 1. After a second it lands
        // back at the ground height of 0.75.
        play.Do("press Space", "wait 5");
        Assert.Equal("inAir", play.HeroState);
        Assert.True(play.HeroY > 1f);
        play.Do("wait 1s");
        Assert.Equal(0.75f, play.HeroY, 2);

        // Turns the distance to x = -6 into held steps at 5 units per second and 60 steps per
        // second. For example, from x = 3 this gives 9 / 5 * 60 = 108.
        var toLadder = (int)System.Math.Round((play.HeroX + 6f) / 5f * 60f);
        play.Do($"hold Left {toLadder}", "hold Up 40");
        Assert.Equal("climb", play.HeroState);
        Assert.True(play.HeroY > 2f);

        // Steps down off the ladder, then walks to about x = 12. The height there must follow 0.75
        // + (x - 10) / 2, so x = 12 gives 1.75. Walking further reaches the top at 2.75.
        play.Do("hold Left 40", "wait 1s", $"hold Right {(int)((12f - play.HeroX) / 5f * 60f)}");
        Assert.InRange(play.HeroX, 10.5f, 13.5f);
        Assert.Equal(0.75f + (play.HeroX - 10f) / 2f, play.HeroY, 1);
        play.Do("hold Right 60");
        Assert.Equal(2.75f, play.HeroY, 2);
        play.NoErrors();
    }

    [Fact]
    public void TheMenuOpensOnlyWhileTheHeroIsFreeShowsPlayTimeAndClosesWithCancel()
    {
        using var play = new Play();
        // The menu key is pressed at 1.2s, before the hero is free, and the menu does not open.
        // Pressed again 2s later, it opens.
        play.Do("wait 1s", "press Enter", "wait 1.2s", "press M", "wait 1s");
        Assert.Null(play.Text("/InGameMenu/Items/Text"));
        play.Do("wait 2s", "press M", "wait 1s");
        Assert.Equal("Items", play.Text("/InGameMenu/Items/Text"));
        Assert.Matches(@"^00:00:0\d$", play.Text("/PlayTime/Timer"));
        // The hero does not move while the menu is open, and moves again once Cancel closes it.
        play.Do("hold Right 30");
        Assert.Equal(0f, play.HeroX);
        play.Do("press Escape", "wait 1s");
        Assert.Null(play.Text("/InGameMenu/Items/Text"));
        play.Do("hold Right 30");
        Assert.True(play.HeroX > 1f);
    }

    [Fact]
    public void DenyingMovementStopsAWalkButKeepsTheHeroOnTheLadder()
    {
        using var play = new Play();
        play.NewGame().Do("hold Left 20");
        // Holds LeftArrow on the input device itself while the menu opens. The hero is idle even
        // though the key is still down.
        Keyboard(true);
        play.Do("wait 10", "press M", "wait 1s");
        Keyboard(false);
        Assert.Equal("idle", play.HeroState);

        // 54 steps left reach the ladder. Opening the menu while climbing keeps the climb state
        // and the height.
        play.Do("press Escape", "wait 1s", "hold Left 54", "hold Up 20");
        Assert.Equal("climb", play.HeroState);
        var height = play.HeroY;
        play.Do("press M", "wait 1s");
        Assert.Equal("climb", play.HeroState);
        Assert.Equal(height, play.HeroY, 2);
    }

    private static void Keyboard(bool down)
    {
        if (down) UnityEngine.InputSystem.Keyboard.current.Press(UnityEngine.InputSystem.Key.LeftArrow);
        else UnityEngine.InputSystem.Keyboard.current.Release(UnityEngine.InputSystem.Key.LeftArrow);
    }

    [Fact]
    public void TheQuitOptionsReturnToTheTitleOrQuit()
    {
        using var play = new Play();
        // Five Downs reach Quit, whose options open on ReturnToTitle. The extra Down used later
        // picks the option that quits the game.
        var toQuit = new[] { "press M", "wait 1s", "press Down", "press Down", "press Down", "press Down", "press Down", "press Enter" };
        play.NewGame().Do(toQuit);
        Assert.Equal("/Menu/MenuCanvas/QuitOptions/ReturnToTitle", play.Fact("selected"));
        play.Do("press Escape");
        Assert.Equal("Quit", play.Text("/InGameMenu/Quit/Text"));
        play.Do("press Enter", "press Enter", "wait 3s");
        Assert.Equal("Title", play.Fact("scene"));
        // Back on the title there is no hero fact, and the title music plays.
        Assert.Null(play.Fact("hero"));
        Assert.StartsWith("Title", play.Fact("music"));

        play.NewGame().Do(toQuit).Do("press Down", "press Enter");
        Assert.True(play.Session.Quit);
    }

    [Fact]
    public void PlayTimeCountsWhileTheGameRunsAsHoursMinutesAndSeconds()
    {
        using var play = new Play();
        play.NewGame().Do("wait 62s", "press M", "wait 1s");
        Assert.Matches(@"^00:01:0\d$", play.Text("/PlayTime/Timer"));
        // The timer shows the same value as PlayTime formatted as hours, minutes and seconds.
        Assert.Equal(play.Text("/PlayTime/Timer"), DataManager.Instance.PlayerData.PlayTime.ToString(@"hh\:mm\:ss"));
    }

    [Fact]
    public void TheAppleShowsWithItsFlagInputWaitsAtFirstAndNewGameDisablesItself()
    {
        using var play = new Play();
        Assert.Null(play.Text("/MartasApple/AppleCanvas/Caption"));
        // A Down pressed before the 1s wait selects nothing. Once selection works, confirming New
        // Game disables its button.
        play.Do("press Down");
        Assert.Equal("none", play.Fact("selected"));
        play.Do("wait 1s", "press Down", "press Up", "press Enter");
        var newGame = UnityEngine.GameObject.Find("/TitleCanvas/Buttons/NewGame").GetComponent<UnityEngine.UI.Button>();
        Assert.False(newGame.enabled);

        // Setting the flag and then quitting makes the apple caption appear on the next start from
        // the same folder.
        DataManager.Instance.SystemDataStructure["MartasApple"] = 1;
        play.Do("quit");
        play.Restart();
        Assert.Equal("An apple sits on the sill.", play.Text("/MartasApple/AppleCanvas/Caption"));
    }

    [Fact]
    public void TheDebugOverlayToggles()
    {
        using var play = new Play();
        play.NewGame().Do("press F1");
        Assert.Equal("Debug overlay", play.Text("/DebugText"));
        play.Do("press F1");
        Assert.Null(play.Text("/DebugText"));
        // Clicking the activator object turns the overlay back on, just as F1 does.
        play.Do("click /DebugActivator");
        Assert.Equal("Debug overlay", play.Text("/DebugText"));
    }

    [Fact]
    public void TheOnScreenControlsShowTheMovementSetWhileFreeAndTheEventSetInTheMenu()
    {
        using var play = new Play();
        play.NewGame();
        // While the hero is free the movement controls are shown, and opening the menu replaces
        // them with the confirm controls.
        Assert.Equal("[Jump]", play.Text("/ButtonJump/Text"));
        Assert.Null(play.Text("/ButtonConfirm/Text"));
        play.Do("press M", "wait 1s");
        Assert.Null(play.Text("/ButtonJump/Text"));
        Assert.Equal("[Confirm]", play.Text("/ButtonConfirm/Text"));
    }
}
