/*
 * Drives the in-game and title menus by key presses through Play and checks the visible texts, the
 * selected object, the held item, the inventory counts and the save files that result. The
 * OpenChest, OpenItems and SaveTo key sequences are chained through Play.Do, so each step starts
 * from the screen the previous one left open. Several tests call Play.Restart on the same save
 * folder, which makes settings and saves carry across a quit.
 */
using System.IO;
using System.Linq;
using GameScripts.EventManagers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu's items, save and load, settings, help and the scroll helpers, from the village and
/// from the title, driven with keys.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Walks left, interacts with Z and confirms two messages with Enter. Later asserts show this
    /// leaves two Apples and one Sword in the inventory.
    /// </summary>
    private static readonly string[] OpenChest = { "hold Left 25", "press Z", "wait 1s", "press Enter", "wait 1s", "press Enter", "wait 1s" };
    /// <summary>
    /// Opens the menu and confirms its first entry, Items, so the item list is open with its first
    /// item selected.
    /// </summary>
    private static readonly string[] OpenItems = { "press M", "wait 1s", "press Enter", "wait 5" };

    /// <summary>
    /// Returns 0 rather than null when no inventory entry has that name, so an item that is fully
    /// removed counts as 0.
    /// </summary>
    private static int Count(string itemName) =>
        DataManager.Instance.InventoryData.FirstOrDefault(item => item.Name == itemName)?.Quantity ?? 0;

    [Fact]
    public void TheItemListUsesHoldsAndPutsAwayItems()
    {
        using var play = new Play();
        // Apple is listed before Sword, and Down moves from one to the other, which shows the list
        // is in name order.
        play.NewGame().Do(OpenChest).Do(OpenItems);
        Assert.Equal("Apple", play.Text("/Items/ItemName"));
        Assert.Equal("2", play.Text("/ItemList/SlotTemplate(Clone)/Quantity"));
        play.Do("press Down");
        Assert.Equal("Sword", play.Text("/Items/ItemName"));

        // Up goes back to Apple. Down then Enter in its options picks Hold, the second option. Use
        // is first and Drop is third.
        play.Do("press Up", "press Enter", "wait 5", "press Down", "press Enter", "wait 5");
        Assert.Equal("AppleThumbnail", play.Fact("held item"));
        // On an item that is already held, the Hold option's label switches to "Put Away", and
        // choosing it clears the held item.
        play.Do(OpenItems).Do("press Enter", "wait 5");
        Assert.Equal("Put Away", play.Text("/ItemOptions/Hold/Text"));
        play.Do("press Down", "press Enter", "wait 5");
        Assert.Null(play.Fact("held item"));

        play.Do(OpenItems).Do("press Enter", "wait 5", "press Enter", "wait 1s");
        Assert.Equal("You eat the apple. Crisp and sweet!", play.Text("/GeneralMessage/Text"));
        // Enter dismisses the message. Moving right past -2 proves that control has returned to
        // the hero after the item was used.
        play.Do("press Enter", "wait 1s", "hold Right 10");
        Assert.Null(play.Text("/GeneralMessage/Text"));
        Assert.True(play.HeroX > -2f);

        // Down selects the Sword, and Use on it only shows a refusal message.
        play.Do(OpenItems).Do("press Down", "press Enter", "wait 5", "press Enter", "wait 1s");
        Assert.Equal("That cannot be used now.", play.Text("/GeneralMessage/Text"));
        play.NoErrors();
    }

    [Fact]
    public void DroppingAsksFirstAndADenyDropItemIsKept()
    {
        using var play = new Play();
        play.NewGame().Do(OpenChest).Do(OpenItems).Do("press Enter", "wait 5", "press Down", "press Enter", "wait 5");
        play.Do(OpenItems).Do("press Enter", "wait 5", "press Down", "press Down", "press Enter", "wait 1s");
        Assert.Equal("Are you sure you want to drop this??", play.Text("/YesNoCanvas/Question"));
        // Cancelling the question returns the selection to the Drop option and leaves the count at
        // 2. The two Enters that follow reopen the question and accept it.
        play.Do("press Escape", "wait 1s");
        Assert.Equal("/Menu/MenuCanvas/ItemOptions/Drop", play.Fact("selected"));
        Assert.Equal(2, Count("Apple"));
        play.Do("press Enter", "wait 1s", "press Enter", "wait 1s");
        Assert.Equal(1, Count("Apple"));
        Assert.Equal("AppleThumbnail", play.Fact("held item"));

        // The Sword's Drop is refused with a message and its count stays 1.
        play.Do(OpenItems).Do("press Down", "press Enter", "wait 5", "press Down", "press Down", "press Enter", "wait 1s", "press Enter", "wait 1s");
        Assert.Equal("You cannot drop that.", play.Text("/GeneralMessage/Text"));
        Assert.Equal(1, Count("Sword"));
    }

    /// <summary>
    /// Down moves from Items to Save. Then slot - 1 more Downs pick the slot before Enter. For
    /// example, SaveTo(2) gives one extra Down, and SaveTo(1) gives none.
    /// </summary>
    private static string[] SaveTo(int slot) =>
        new[] { "press M", "wait 1s", "press Down", "press Enter", "wait 5" }
            .Concat(Enumerable.Repeat("press Down", slot - 1)).Concat(new[] { "press Enter", "wait 1s" }).ToArray();

    [Fact]
    public void SavingTakesAScreenshotWritesTheSlotAndAsksBeforeOverwriting()
    {
        using var play = new Play();
        play.NewGame().Do(OpenChest).Do(SaveTo(2));
        // Reads slot 2 straight from the save file, so this checks what was written to disk rather
        // than what the menu shows.
        var save = FileOperations.FetchSaveData(2);
        Assert.Equal("GalanorVillage", save.CurrentSceneName);
        var screenshot = new Texture2D(1, 1);
        Assert.True(screenshot.LoadImage(save.SaveScreenshot));
        Assert.Equal((1280, 720), (screenshot.width, screenshot.height));

        // After walking right, saving to slot 2 again shows the existing slot's summary, its
        // preview and an overwrite question.
        play.Do("hold Right 30").Do(SaveTo(2));
        Assert.Matches(@"^Slot 2: Chapter 1 : A Knighting Ceremony / Play time:00:00 - \d\d-\d\d-\d{4}$", play.Text("/Slots/Slot2/Text"));
        Assert.Equal("1280x720", play.Fact("save preview"));
        Assert.Equal("Are you sure you want to overwrite the existing data?", play.Text("/YesNoCanvas/Question"));
        play.Do("press Escape", "wait 1s");
        // The precision argument 1 compares to one decimal place. After cancelling, the file still
        // holds the first save's x of about -2.
        Assert.Equal(-2f, FileOperations.FetchSaveData(2).PlayerData.CurrentPlayerPosX, 1);
        play.Do("press Enter", "wait 1s", "press Enter", "wait 1s");
        Assert.True(FileOperations.FetchSaveData(2).PlayerData.CurrentPlayerPosX > 0f);
    }

    [Fact]
    public void LoadingFromTheMenuAndTheTitleBringsTheGameBack()
    {
        using var play = new Play();
        play.NewGame().Do(OpenChest).Do(OpenItems).Do("press Enter", "wait 5", "press Down", "press Enter", "wait 5");
        // Disables the chest through an ObjectChangeEvent, outside the menu, so the save must
        // carry object state along with player data.
        var state = ScriptableObject.CreateInstance<ObjectChangeEvent>();
        state.ObjectName = "/Chest";
        state.ObjectChangeEventType = ObjectChangeEventType.Disable;
        state.ProcessEvent();
        Object.FindObjectOfType<DayNightManager>().ChangeNight();
        // The channel argument 1 matches the "ambience 1" fact that AssertRestored checks.
        SoundManager.Instance.ChangeAmbientMusic(Resources.Load<AudioClip>("Sound/Ambience/Wind"), 1);
        // Saves to slot 1 after the night and ambience changes, then walks away so that loading
        // has something to undo.
        play.Do("wait 2s").Do(SaveTo(1)).Do("hold Right 40", "wait 5");
        var savedTime = DataManager.Instance.PlayerData.PlayTime;

        // Two Downs reach Load. Enter then picks the first slot.
        play.Do("press M", "wait 1s", "press Down", "press Down", "press Enter", "wait 5", "press Enter", "wait 4s");
        AssertRestored(play);

        play.Do("quit");
        play.Restart();
        // The title's second button is Load. This path loads the same slot with no earlier state
        // left in memory.
        play.Do("wait 1s", "press Down", "press Enter", "wait 1s", "press Enter", "wait 4s");
        AssertRestored(play);
        // savedTime was read after the save, so loading and playing on must leave the play time
        // above it.
        Assert.True(DataManager.Instance.PlayerData.PlayTime > savedTime);
        play.NoErrors();
    }

    /// <summary>
    /// Checks everything that the load test changed before saving: position and facing, items, the
    /// held item, a chapter variable, three Chest- event keys, the disabled chest, the night volume
    /// weight, ambience, music and the parallax background. It ends by moving the hero to show
    /// control is restored.
    /// </summary>
    private static void AssertRestored(Play play)
    {
        Assert.Equal("GalanorVillage", play.Fact("scene"));
        Assert.Equal("(-2.00, 0.75) idle facing Left", play.Fact("hero"));
        Assert.Equal((2, 1), (Count("Apple"), Count("Sword")));
        Assert.Equal("AppleThumbnail", play.Fact("held item"));
        Assert.Equal(1, DataManager.Instance.DataStructures.FindByName("File")["CurrentChapter"]);
        Assert.Equal(3, DataManager.Instance.EventTrackingStructure.Keys.Count(key => key.StartsWith("Chest-")));
        Assert.False(GameObjectExtensions.FindExt("/Chest").activeSelf);
        Assert.Equal(1f, Object.FindObjectOfType<UnityEngine.Rendering.Volume>().weight);
        Assert.StartsWith("Wind", play.Fact("ambience 1"));
        Assert.StartsWith("ED_-_Town2", play.Fact("music"));
        Assert.NotNull(GameObject.Find("ParallaxBackgrounds/Forest(Clone)/Near"));
        play.Do("hold Right 10");
        Assert.True(play.HeroX > -2f);
    }

    [Fact]
    public void SettingsStoreTheirValueOnSelectChangeVolumeAndTextSpeedAndSurviveAQuit()
    {
        using var play = new Play();
        // On the title, two Downs reach Settings. Left, Left lowers the volume to 8, then Up and
        // Right raise the text speed to 2, which RulesTests shows gives 0.01.
        play.Do("wait 1s", "press Down", "press Down", "press Enter", "wait 5", "press Left", "press Left", "press Up", "press Right");
        Assert.Equal(8, DataManager.Instance.SystemDataStructure["GlobalVolume"]);
        Assert.Equal(0.01f, DataManager.Instance.SystemDataStructure.GetTextSpeed());
        play.Do("press Escape");
        Assert.Equal("/TitleCanvas/Buttons/Settings", play.Fact("selected"));

        play.Do("press Up", "press Up").NewGame();
        // A stored volume of 8 plays the music at 0.80.
        Assert.Equal("ED_-_Town2 at 0.80", play.Fact("music"));
        play.Do("press M", "wait 1s", "press Down", "press Down", "press Down", "press Enter", "wait 5");
        // The in-game Settings opens on the volume button that matches the stored value.
        Assert.Equal("/Menu/MenuCanvas/Settings/Background/VolumeButtons/VolumeButton8", play.Fact("selected"));
        play.Do("press Left", "press Escape", "wait 5");
        Assert.Equal("/Menu/MenuCanvas/InGameMenu/Settings", play.Fact("selected"));
        Assert.Equal("ED_-_Town2 at 0.70", play.Fact("music"));

        // Quitting and restarting in the same folder shows that both settings were saved.
        play.Do("quit");
        play.Restart();
        Assert.Equal(7, DataManager.Instance.SystemDataStructure["GlobalVolume"]);
        Assert.Equal(2, DataManager.Instance.SystemDataStructure["GlobalTextSpeed"]);
    }

    [Fact]
    public void HelpAndCreditsCloseWithCancelBackToWhereTheyOpened()
    {
        using var play = new Play();
        // Three Downs on the title reach Help.
        play.Do("wait 1s", "press Down", "press Down", "press Down", "press Enter", "wait 1s");
        Assert.StartsWith("Arrows move", play.Text("/HelpScreen/Text"));
        // Cancel closes Help, and Down then Enter opens Credits, the fourth button.
        play.Do("press Escape", "wait 1s", "press Down", "press Enter", "wait 1s");
        Assert.Null(play.Text("/HelpScreen/Text"));
        Assert.Equal("Credits: the game's makers.", play.Text("/CreditsScreen/Text"));
        play.Do("press Escape", "wait 1s");
        Assert.Equal("/TitleCanvas/Buttons/Credits", play.Fact("selected"));
        Assert.Null(play.Text("/CreditsScreen/Text"));

        play.Restart();
        // Four Downs in the in-game menu reach Help. The menu's own Help label is no longer shown
        // while the help screen is open.
        play.NewGame().Do("press M", "wait 1s", "press Down", "press Down", "press Down", "press Down", "press Enter");
        Assert.StartsWith("Arrows move", play.Text("/HelpScreen/Text"));
        Assert.Null(play.Text("/InGameMenu/Help/Text"));
        play.Do("press Escape");
        Assert.Null(play.Text("/HelpScreen/Text"));
        Assert.Equal("/Menu/MenuCanvas/InGameMenu/Help", play.Fact("selected"));
    }

    [Fact]
    public void ScrollbarsFollowTheSelectionAndSelectCallbacksForward()
    {
        using var play = new Play();
        play.NewGame().Do(OpenChest);
        var forwarded = 0;
        // Counts selections forwarded from the Save entry's SelectableCallback. Selecting Save by
        // key should raise it exactly once.
        GameObjectExtensions.FindExt("/Menu/MenuCanvas/InGameMenu/Save").GetComponent<SelectableCallback>().OnSelectCallback.AddListener(_ => forwarded++);
        play.Do(OpenItems);
        var itemScrollbar = GameObject.Find("/Menu/MenuCanvas/Items/Scrollbar").GetComponent<Scrollbar>();
        // With two items, the item scrollbar sits at 0 on the first item and at 1 on the last.
        Assert.Equal(0f, itemScrollbar.value);
        play.Do("press Down");
        Assert.Equal(1f, itemScrollbar.value);

        play.Do("press Escape", "press Down");
        Assert.Equal(1, forwarded);
        play.Do("press Enter", "wait 5");
        var slotScrollbar = GameObject.Find("/Menu/MenuCanvas/SaveLoad/Scrollbar").GetComponent<Scrollbar>();
        // The slot scrollbar starts at 1 on the first slot and drops by 0.5 for each Down.
        Assert.Equal(1f, slotScrollbar.value);
        play.Do("press Down");
        Assert.Equal(0.5f, slotScrollbar.value);
        play.Do("press Down");
        Assert.Equal(0f, slotScrollbar.value);
    }
}
