/*
 * Tests the rules that need no scene: event id reordering on an EventPage, item, play-time and
 * variable conditions, variable events, inventory merging, system settings and the save files.
 * Each test gets an engine that has been reset, with persistentDataPath pointed at its own
 * temporary folder and a DataManager created on it. The conditions and events read that
 * DataManager's state, and FileOperations reads and writes files in that folder. Parallel runs are
 * turned off for the assembly because this state is shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The rules that need no scene: event page ids, conditions, variables, the inventory, the system
/// settings and the save files, each against a DataManager on an empty engine.
/// </summary>
public class RulesTests : IDisposable
{
    /// <summary>
    /// Gives each test instance its own folder, so files that one test writes never reach another.
    /// </summary>
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));
    private readonly DataManager data;

    public RulesTests()
    {
        Engine.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        // The DataManager is created after the reset, so it starts empty. The conditions and
        // events under test read its inventory, player data and structures.
        data = new GameObject("DataManager").AddComponent<DataManager>();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(dataPath, true);
    }

    /// <summary>
    /// Creates a ScriptableObject of any type and applies the setup action before returning it.
    /// </summary>
    private static T Make<T>(Action<T> setup) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        setup(asset);
        return asset;
    }

    private static Item MakeItem(string name) => Make<Item>(item => item.Name = name);

    private static EventPage PageWithIds(params int[] ids)
    {
        var page = ScriptableObject.CreateInstance<EventPage>();
        // Each comment event is named e plus its id, so Order can show both the original event and
        // the id it now has.
        foreach (var id in ids) page.Events.Add(Make<CommentEvent>(e => { e.Id = id; e.Name = "e" + id; }));
        return page;
    }

    private static string Order(EventPage page) => string.Join(",", page.Events.Select(e => $"{e.Name}:{e.Id}"));

    /// <summary>
    /// ShiftEventUp(0) swaps ids 0 and 1, and the listed order shows the events re-sorted by id.
    /// Shifting the last id up, or id 0 down, changes nothing.
    /// </summary>
    [Fact]
    public void ShiftEventUpAndDownSwapNeighboursAndStopAtTheEnds()
    {
        var page = PageWithIds(0, 1, 2);
        page.ShiftEventUp(0);
        Assert.Equal("e1:0,e0:1,e2:2", Order(page));
        page.ShiftEventUp(2);
        Assert.Equal("e1:0,e0:1,e2:2", Order(page));
        page.ShiftEventDown(2);
        Assert.Equal("e1:0,e2:1,e0:2", Order(page));
        page.ShiftEventDown(0);
        Assert.Equal("e1:0,e2:1,e0:2", Order(page));
    }

    [Fact]
    public void ShiftEventsUpOpensAGapAndShiftEventsDownClosesIt()
    {
        var page = PageWithIds(0, 1, 2);
        // Every id from 1 upward goes up by one, which turns 0,1,2 into 0,2,3 and leaves 1 free. A
        // new event takes id 1, and ShiftEventDown(1) swaps it with 0.
        page.ShiftEventsUp(1);
        Assert.Equal("e0:0,e1:2,e2:3", Order(page));
        page.Events.Add(Make<CommentEvent>(e => { e.Id = 1; e.Name = "new"; }));
        page.ShiftEventDown(1);
        Assert.Equal("new:0,e0:1,e1:2,e2:3", Order(page));
        // Removing id 2 leaves 0,1,3. ShiftEventsDown(2) lowers the ids above 2, which closes the
        // gap back to 0,1,2.
        page.Events.RemoveAll(e => e.Id == 2);
        page.ShiftEventsDown(2);
        Assert.Equal("new:0,e0:1,e2:2", Order(page));
    }

    [Fact]
    public void ItemConditionsCheckTheInventoryAndTheHand()
    {
        var apple = MakeItem("Apple");
        // Asks for two Apples in the inventory. A quantity of 0, as in the next condition, is met
        // only while no Apple is present.
        var inInventory = Make<ItemEventCondition>(c => { c.RequiredItem = apple; c.RequiredQuantity = 2; c.ItemLocation = ItemLocationRequirement.ItemHeldInInventory; });
        var absent = Make<ItemEventCondition>(c => { c.RequiredItem = apple; c.RequiredQuantity = 0; c.ItemLocation = ItemLocationRequirement.ItemHeldInInventory; });
        var inHand = Make<ItemEventCondition>(c => { c.RequiredItem = apple; c.RequiredQuantity = 1; c.ItemLocation = ItemLocationRequirement.ItemHeldInHand; });
        var conditions = Make<Conditions>(c => c.ItemConditions.Add(inInventory));

        Assert.True(absent.Evaluate());
        Assert.False(conditions.IsSatisfied());
        // Adds a separate Item instance named Apple. The conditions built on the other instance
        // still match it, so matching is by name.
        data.InventoryData.Add(MakeItem("Apple"), 2);
        Assert.True(conditions.IsSatisfied());
        Assert.False(absent.Evaluate());
        Assert.False(inHand.Evaluate());
        data.PlayerData.CurrentEquippedItem = data.InventoryData.GetExistingItem(apple);
        Assert.True(inHand.Evaluate());
        // A condition with no item set counts as satisfied.
        Assert.True(Make<Conditions>(c => c.ItemConditions.Add(Make<ItemEventCondition>(_ => { }))).IsSatisfied());
    }

    [Fact]
    public void PlayTimeConditionsCompareInclusively()
    {
        data.PlayerData.PlayTime = TimeSpan.FromMinutes(10);
        // Play time is exactly 10 minutes. After 00:10:00 holds, so the bound is inclusive. Before
        // 00:09:59 fails, and the 5 to 10 minute range includes its end.
        var after = Make<PlayTimeEventCondition>(c => { c.StartTime = "00:10:00"; c.ComparisonOperation = PlayTimeComparisonOperation.After; });
        var before = Make<PlayTimeEventCondition>(c => { c.StartTime = "00:09:59"; c.ComparisonOperation = PlayTimeComparisonOperation.Before; });
        var range = Make<PlayTimeEventCondition>(c => { c.StartTime = "00:05:00"; c.EndTime = "00:10:00"; c.ComparisonOperation = PlayTimeComparisonOperation.Range; });

        Assert.True(after.Evaluate());
        Assert.False(before.Evaluate());
        Assert.True(range.Evaluate());
        // A true range and a false Before together fail, so every play-time condition must hold.
        Assert.False(Make<Conditions>(c => { c.PlayTimeConditions.Add(range); c.PlayTimeConditions.Add(before); }).IsSatisfied());
    }

    [Fact]
    public void VariableConditionsCompareValuesAndTreatAMissingVariableAsZero()
    {
        var file = data.DataStructures.FindByName("File");
        VariableEventCondition Condition(VariableComparisonOperation operation, int value, string second = null) =>
            Make<VariableEventCondition>(c =>
            {
                c.FirstVariableDataStructure = "File";
                c.FirstVariableName = "Coins";
                c.CompareOperation = operation;
                c.CompareAgainstValue = value;
                c.SecondVariableDataStructure = second == null ? null : "File";
                c.SecondVariableName = second;
            });

        // Coins is not set yet, so it reads as 0. Equals 0 is true and GreaterThan 0 is false.
        Assert.True(Condition(VariableComparisonOperation.Equals, 0).Evaluate());
        Assert.False(Condition(VariableComparisonOperation.GreaterThan, 0).Evaluate());
        file["Coins"] = 5;
        file["Price"] = 7;
        Assert.True(Condition(VariableComparisonOperation.GreaterThanEqualTo, 5).Evaluate());
        // When a second variable is named, it replaces the constant. 5 < Price 7 is true even
        // though 5 < 0 would be false. NotEquals 5 is true because it is 5 != 7.
        Assert.True(Condition(VariableComparisonOperation.LessThan, 0, "Price").Evaluate());
        Assert.True(Condition(VariableComparisonOperation.NotEquals, 5, "Price").Evaluate());
        data.SystemDataStructure["Seen"] = 1;
        Assert.True(Make<VariableEventCondition>(c => (c.FirstVariableDataStructure, c.FirstVariableName, c.CompareAgainstValue) = ("System", "Seen", 1)).Evaluate());
        var unknown = Make<VariableEventCondition>(c => { c.FirstVariableDataStructure = "Nowhere"; c.FirstVariableName = "x"; });
        // An unknown structure name throws exactly Exception, which is the type Assert.Throws
        // checks.
        Assert.Throws<Exception>(() => unknown.Evaluate());
    }

    [Fact]
    public void VariableEventsChangeTheFileAndSystemStructures()
    {
        void Run(string structure, VariableOperation operation, int value) =>
            Make<VariableEvent>(e => { e.VariableDataStructure = structure; e.VariableName = "Count"; e.Operation = operation; e.Value = value; }).ProcessEvent();
        var file = data.DataStructures.FindByName("File");

        // Count starts missing, as 0, then goes 0+5=5, 5*3=15, 15-1=14, and 14/4 gives 3 by
        // integer division.
        Run("File", VariableOperation.Add, 5);
        Run("File", VariableOperation.Multiply, 3);
        Run("File", VariableOperation.Subtract, 1);
        Run("File", VariableOperation.Divide, 4);
        Assert.Equal(3, file["Count"]);
        // Clear removes the key entirely instead of setting it to 0.
        Run("File", VariableOperation.Clear, 0);
        Assert.False(file.ContainsKey("Count"));
        Run("System", VariableOperation.Set, 9);
        Assert.Equal(9, data.SystemDataStructure["Count"]);
        Assert.Throws<Exception>(() => Run("Nowhere", VariableOperation.Set, 1));
    }

    [Fact]
    public void InventoryMergesCapsRemovesAndSortsByName()
    {
        var inventory = new InventoryDataStructure();
        // Pear 98 plus PEAR 5 merge into one entry regardless of case, keep the first name "Pear"
        // and stop at 99. Sorting also ignores case, so apple comes before Pear.
        inventory.Add(MakeItem("Pear"), 98);
        inventory.Add(MakeItem("apple"));
        inventory.Add(MakeItem("PEAR"), 5);
        Assert.Equal(new[] { "apple:1", "Pear:99" }, inventory.Select(i => $"{i.Name}:{i.Quantity}"));
        // Removing 3 from a single apple removes the entry, and removing an absent Plum changes
        // nothing.
        inventory.Remove(MakeItem("Apple"), 3);
        inventory.Remove(MakeItem("Plum"));
        Assert.Equal(new[] { "Pear:99" }, inventory.Select(i => $"{i.Name}:{i.Quantity}"));
    }

    [Fact]
    public void SystemSettingsGiveTextSpeedAndVolume()
    {
        var settings = new SystemDataStructure();
        // With nothing set, text speed is 0.025 and volume is 1.
        Assert.Equal(0.025f, settings.GetTextSpeed());
        Assert.Equal(1f, settings.GetVolume());
        settings["GlobalTextSpeed"] = 0;
        settings["GlobalVolume"] = 7;
        // Text speed 0 gives 0.05 and 2 gives 0.01. Volume 7 gives 0.7, which is the stored value
        // divided by 10.
        Assert.Equal(0.05f, settings.GetTextSpeed());
        Assert.Equal(0.7f, settings.GetVolume());
        settings["GlobalTextSpeed"] = 2;
        Assert.Equal(0.01f, settings.GetTextSpeed());
    }

    [Fact]
    public void FileOperationsWriteAndReadSystemDataAndSaves()
    {
        var settings = new SystemDataStructure { ["GlobalVolume"] = 3 };
        FileOperations.SaveSystemData(settings);
        Assert.Equal(3, FileOperations.FetchSystemData()["GlobalVolume"]);

        var save = new SaveData { SaveSlot = 2, CurrentSceneName = "GalanorVillage", PlayerData = new PlayerDataStructure(), DataStructures = new PersistedDataStructures { new FileDataStructure { ["CurrentChapter"] = 1 } } };
        // Writes slot 2 with BinaryFormatter under the gamesave2.dat name, so FetchSaveData(2)
        // reads a file that FileOperations did not write.
        using (var file = File.Create(Path.Combine(dataPath, "gamesave2.dat")))
        {
            new BinaryFormatter().Serialize(file, save);
        }

        Assert.Null(FileOperations.FetchSaveData(1));
        Assert.Equal("GalanorVillage", FileOperations.FetchSaveData(2).CurrentSceneName);
        var saves = FileOperations.GetAllSaves();
        // The lower-case "file" still finds the FileDataStructure.
        Assert.Equal(1, Assert.Single(saves).DataStructures.FindByName("file")["CurrentChapter"]);
    }
}
