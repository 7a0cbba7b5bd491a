/*
 * Plays the game's event system through the Play harness. Each test starts a new game and drives
 * it with key presses, holds and waits given as strings, then reads UI texts by path, named facts,
 * the hero's x and the File variables. The first tests walk to villagers and objects in the
 * village and check dialog, bubbles, portraits, choices, messages, items, variables and movement.
 * The later tests give a new EventManager pages built by the helpers below, all started by the
 * system trigger, so each rule is checked apart from the village's own pages. Every test disposes
 * its Play through using and ends by asserting NoErrors.
 */
using System.Linq;
using GameScripts.EventManagers;
using UnityEngine;
using Xunit;

/// <summary>
/// Interactions, event pages, bubbles, conversations, choices, messages, items, variables and
/// movements played with keys against the village's villagers (Villagers.cs), then the rules they
/// rest on, each run on an event page of its own in the village.
/// </summary>
public class EventsTests
{
    /// <summary>
    /// Text paths handed to play.Text: Bubble reads a villager's speech, Message the message box,
    /// and Speaker and Line the conversation box's name and line.
    /// </summary>
    private const string Bubble = "/DialogText", Message = "/GeneralMessage/Text", Speaker = "/DialogBubble/Speaker", Line = "/DialogBubble/Text";

    /// <summary>Presses Enter, then lets a second pass: enough for any fade and a short line.</summary>
    private static Play Next(Play play, int times = 1)
    {
        // With times 0 nothing is pressed; returning play lets calls chain, as in
        // Next(play).Do(...) or Next(Next(play)).
        for (var i = 0; i < times; i++) play.Do("press Enter", "wait 1s");
        return play;
    }

    /// <summary>Whether the hero stays put on a walk to the right (it then walks back).</summary>
    private static bool Frozen(Play play)
    {
        var x = play.HeroX;
        // Holding Right for 10 leaves HeroX unchanged only while an event keeps the hero in place.
        var frozen = play.Do("hold Right 10").HeroX == x;
        // The walk back keeps later hold counts starting from about the same place whichever way
        // the check went.
        play.Do("hold Left 10");
        return frozen;
    }

    [Fact]
    public void TheEmoteShowsAndEachTriggerStartsItsPage()
    {
        using var play = new Play();
        play.NewGame().Do("hold Right 25");
        // Twenty-five steps right bring the hero beside Mira, whose talk emote shows before any
        // key; Z then starts her page and hides the emote.
        Assert.Equal("EmoteTalk", play.Fact("emote"));
        play.Do("press Z");
        Assert.Equal("Mira", play.Fact("events running"));
        Assert.Null(play.Fact("emote"));
        // Six Enter passes end Mira's talk; the long walk afterwards reaches the puddle, whose
        // page starts with no key pressed.
        Next(play.Do("wait 1s"), 6).Do("hold Right 340", "wait 10");
        Assert.Equal("Puddle", play.Fact("events running"));
        Assert.Equal("My boots are soaked!", play.Do("wait 1s").Text(Bubble));

        play.Restart();
        // Z by the sign starts nothing: the sign shows the EmoteRead emote and answers to Up, and
        // the well further on answers to Down.
        play.NewGame().Do("hold Right 65", "press Z");
        Assert.Null(play.Fact("events running"));
        Assert.Equal("EmoteRead", play.Fact("emote"));
        play.Do("press Up", "wait 1s");
        Assert.Equal("Wet paint! Galanor Village.", play.Text(Message));
        Next(play).Do("hold Right 35", "press Down", "wait 1s");
        Assert.Equal("You peer into the old well...", play.Text("/Narration/Text"));
        play.NoErrors();
    }

    [Fact]
    public void JumpsRestartsNewInteractionsAndOnceEventsShapeTheChild()
    {
        using var play = new Play();
        play.NewGame().Do("hold Left 155", "press Z", "wait 1s");
        Assert.Equal("Want to play tag?", play.Text(Bubble));
        // While the child's page runs the hero cannot walk away, which the "No running away!" line
        // follows.
        Assert.True(Frozen(play));
        Assert.Equal("No running away!", Next(play).Text(Bubble));
        Assert.Equal("Tag, you're it!", Next(play).Text(Bubble));
        Assert.Contains("Tag=1", play.Fact("variables"));
        Next(play);
        // Once Tag=1 is set the page ends and the hero is free; each later talk gives only "Again
        // tomorrow!", checked twice.
        Assert.Null(play.Fact("events running"));
        Assert.False(Frozen(play));
        play.Do("press Z", "wait 1s");
        Assert.Equal("Again tomorrow!", play.Text(Bubble));
        Next(play).Do("press Z", "wait 1s");
        Assert.Equal("Again tomorrow!", play.Text(Bubble));
        play.NoErrors();
    }

    [Fact]
    public void BubblesTypeKeepTheSpeakerPickTheirSpriteAndCloseWhenTimed()
    {
        using var play = new Play();
        play.NewGame().Do("hold Right 25", "press Z", "wait 15");
        // With the arguments in this order the check is that the part typed so far is a prefix of
        // "Hello, Calen", whatever length has been typed by then.
        Assert.StartsWith(play.Text(Bubble), "Hello, Calen");
        Assert.Equal("BubbleSpeech", play.Fact("bubble"));
        // The first Enter finishes the typing; the second closes the line, and the next one has
        // typed only its first letter when read.
        play.Do("press Enter");
        Assert.Equal("Hello, Calen!", play.Text(Bubble));
        play.Do("press Enter");
        Assert.Equal("T", play.Text(Bubble));
        play.Do("wait 1s", "press Enter", "wait 1s");
        Assert.Equal(("She seems kind.", "BubbleThought"), (play.Text(Bubble), play.Fact("bubble")));
        Next(play);
        Assert.Equal("BubbleWhisper", play.Fact("bubble"));
        Next(play, 2);
        Assert.Equal(("Good luck!", "BubbleShout"), (play.Text(Bubble), play.Fact("bubble")));
        Next(play).Do("press Z", "wait 1s");
        Assert.Equal("Back again?", play.Text(Bubble));
        // "Bye!" closes by itself: it and the running page are still there at first, and both are
        // gone two seconds later.
        Next(play).Do("wait 10");
        Assert.Equal("Bye!", play.Text(Bubble));
        Assert.Equal("Mira", play.Fact("events running"));
        play.Do("wait 2s");
        Assert.Null(play.Text(Bubble));
        Assert.Null(play.Fact("events running"));
        // A third talk with one Enter and a wait leaves no bubble and no running page.
        play.Do("press Z", "wait 1s");
        Next(play).Do("wait 2s");
        Assert.Null(play.Text(Bubble));
        Assert.Null(play.Fact("events running"));
        play.NoErrors();
    }

    [Fact]
    public void ConversationPlacesDimsAndRemovesPortraits()
    {
        using var play = new Play();
        play.NewGame().Do("hold Right 290", "press Z", "wait 1s");
        Assert.Equal(("Elder", "Welcome, young Calen."), (play.Text(Speaker), play.Text(Line)));
        // The speaker is drawn at tint 1.00 and the listener dimmed to 0.65; the right-hand
        // portrait has scale -1.00, so it is mirrored.
        Assert.Equal("Elder-P Smile, arms Raised/Normal, tint 1.00, scale 1.00", play.Fact("portrait Left"));
        Assert.Equal("Calen-P Normal, arms Normal/Normal, tint 0.65, scale -1.00", play.Fact("portrait Right"));
        Next(play);
        Assert.Equal(("Calen", "Can I help the village?"), (play.Text(Speaker), play.Text(Line)));
        // When Calen speaks, the Elder on the left is the one dimmed.
        Assert.Contains("tint 0.65", play.Fact("portrait Left"));
        Next(play, 2).Do("press Enter", "press Enter");
        // After the last Enter the portraits stay for a moment and are gone after the next second,
        // together with the line and the running page.
        Assert.NotNull(play.Fact("portrait Left"));
        play.Do("wait 1s");
        Assert.Null(play.Fact("portrait Left"));
        Assert.Null(play.Fact("portrait Right"));
        Assert.Null(play.Text(Line));
        Assert.Null(play.Fact("events running"));
        play.NoErrors();
    }

    [Fact]
    public void ChoicesListWhatTheirConditionsAllowAndSetOrJump()
    {
        using var play = new Play();
        play.NewGame().Do("hold Right 290", "press Z", "wait 1s");
        Next(play, 2);
        // The choice under the cursor is marked with "> "; Down moves it to the second choice,
        // whose answer jumps back to the Elder's first line.
        Assert.Equal("> I will help. | Say that again?", play.Fact("choices"));
        play.Do("press Down");
        Next(play);
        Assert.Equal("Welcome, young Calen.", play.Text(Line));
        Assert.Null(play.Fact("choices"));

        play.Restart();
        // The villager at 330 hands over apples first; back at the Elder a third choice, "Have an
        // apple.", is now listed, and taking it sets ElderHelp=2, after which the Elder answers
        // "Thank you, Calen."
        play.NewGame().Do("hold Right 330", "press Z", "wait 1s");
        Next(play, 3).Do("hold Left 25", "press Z", "wait 1s");
        Next(play, 2);
        Assert.Equal("> I will help. | Say that again? | Have an apple.", play.Fact("choices"));
        play.Do("press Down", "press Down");
        Next(play, 3);
        Assert.Contains("ElderHelp=2", play.Fact("variables"));
        play.Do("press Z", "wait 1s");
        Assert.Equal("Thank you, Calen.", play.Text(Bubble));
        play.NoErrors();
    }

    [Fact]
    public void MessageNarrationAndImageAdvanceWithSubmit()
    {
        using var play = new Play();
        play.NewGame().Do("hold Right 100", "press Down", "wait 1s");
        Assert.Equal("You peer into the old well...", play.Text("/Narration/Text"));
        // The narration canvas is checked to sort at 1002.
        Assert.Equal(1002, Object.FindObjectOfType<OSCManager>().GetComponentInChildren<Canvas>().sortingOrder);
        Next(play);
        Assert.Null(play.Text("/Narration/Text"));
        Assert.Equal("WellDepths", play.Fact("image"));
        Next(play);
        Assert.Null(play.Fact("image"));
        // After the long wait the hero walks away and back to the sign before pressing Up, and the
        // sign now shows a different message.
        play.Do("wait 20s", "hold Left 60", "hold Right 20", "press Up", "wait 1s");
        Assert.Equal("Galanor Village. The hill road runs east.", play.Text(Message));
        Next(play);
        Assert.Null(play.Text(Message));
        Assert.Null(play.Fact("events running"));
        play.NoErrors();
    }

    [Fact]
    public void ItemsAreAddedWithTheObtainedScreenAndRemoved()
    {
        using var play = new Play();
        play.NewGame().Do("hold Right 330", "press Z", "wait 1s");
        Next(play);
        // The obtained screen shows the item name and its quantity on separate texts.
        Assert.Equal(("Obtained Apple", "x 2"), (play.Text("/ItemObtained/Text"), play.Text("/ItemObtained/Quantity")));
        Next(play);
        Assert.Equal("Apple x2, Sword x1", play.Fact("items"));
        Next(play).Do("press Z", "wait 1s");
        Assert.Equal("Spare an apple?", play.Text(Bubble));
        Next(play);
        Assert.Equal("You hand over an apple.", play.Text(Message));
        // Handing over an apple takes the count from 2 to 1; a further talk removes the last one,
        // leaving only the Sword.
        Assert.Equal("Apple x1, Sword x1", play.Fact("items"));
        Next(play).Do("press Z", "wait 1s");
        Next(play, 2).Do("press Z", "wait 1s");
        Assert.Equal("Sword x1", play.Fact("items"));
        Assert.Null(play.Fact("events running"));
        play.NoErrors();
    }

    [Fact]
    public void TheArrivalSetsAddsSubtractsMultipliesDividesAndClears()
    {
        using var play = new Play();
        play.NewGame();
        // The arrival's operations leave Coins at 6, and the variables fact lists only Coins, so a
        // cleared variable no longer shows.
        Assert.Equal("Coins=6", play.Fact("variables"));
        Assert.Equal("1", play.Fact("visits"));
        play.NoErrors();
    }

    [Fact]
    public void TheRunnerMovesWaitsWarpsTurnsAndMovesWithTheHero()
    {
        using var play = new Play();
        play.NewGame().Do("hold Left 200", "press Z", "wait 1s", "press Enter", "wait 30");
        // Partway through its move the Runner is somewhere past -17.30; the pattern allows any two
        // digits after the first one.
        Assert.Matches(@"\(-17\.[3-9]\d, 0\.75\) facing Left", play.Fact("Runner"));
        play.Do("wait 90");
        Assert.Equal("(-17.00, 0.75) facing Left", play.Fact("Runner"));
        Assert.True(Frozen(play));
        play.Do("wait 2s");
        Assert.Equal("(-18.53, 0.75) facing Right", play.Fact("Runner"));
        // Moving with the hero has shifted HeroX as well, checked to two decimal places.
        Assert.Equal(-15.08f, play.HeroX, 2);
        Assert.Null(play.Fact("events running"));
        play.NoErrors();
    }

    /// <summary>An EventManager of its own in the village, run by the system trigger.</summary>
    private static EventManager Rules(Play play, params EventPage[] pages)
    {
        // NewGame loads the village first, so the new manager joins a running scene; its
        // collection must be set before RunEvents is called.
        play.NewGame();
        var manager = new GameObject("Rules").AddComponent<EventManager>();
        manager.EventCollection = Events.Collection("Rules", pages);
        return manager;
    }

    /// <summary>
    /// Every page built here starts on the system trigger, matching the RunEvents calls below.
    /// </summary>
    private static EventPage Page(string name, params BaseEvent[] events) => Events.Page(name, ExecutionTrigger.SystemTrigger, events);

    private static VariableEvent Set(string name, VariableOperation operation = VariableOperation.Set, int value = 1, bool once = false) =>
        Events.E<VariableEvent>(e =>
        {
            (e.VariableDataStructure, e.VariableName, e.Operation, e.Value) = ("File", name, operation, value);
            // RunOnlyOnce makes the event skip any later run of its page, as the repeated
            // RunEvents in the tracking test shows.
            if (once) e.ExecutionType = ExecutionType.RunOnlyOnce;
        });

    /// <summary>
    /// The time is a string in hours, minutes and seconds, with fractions of a second after a
    /// point.
    /// </summary>
    private static DelayEvent Delay(string time, bool parallel = false) => Events.E<DelayEvent>(e => (e.DelayTime, e.RunInParallel) = (time, parallel));

    /// <summary>
    /// Moves always act on the Runner with an empty target name; steps default to 0 for turns.
    /// </summary>
    private static MovementEvent Move(MovementDirection direction, float steps = 0, bool parallel = false) =>
        Events.E<MovementEvent>(e => (e.CharacterName, e.Direction, e.Steps, e.TargetName, e.RunInParallel) = ("Runner", direction, steps, "", parallel));

    /// <summary>
    /// A variable that was never set, or has been cleared, gives null here rather than a value.
    /// </summary>
    private static string File(string name) =>
        DataManager.Instance.DataStructures.FindByName("File").TryGetValue(name, out var value) ? value.ToString() : null;

    [Fact]
    public void EventManagerTracksOnceEventsByPageFollowsJumpsAndWaitsForParallelEvents()
    {
        using var play = new Play();
        var rules = Rules(play,
            Page("A", Set("N", VariableOperation.Add, 1, once: true), Events.E<ScriptJumpEvent>(e => (e.JumpToEventPage, e.JumpToEventId) = ("B", 0))),
            Page("B", Set("N", VariableOperation.Add, 10, once: true), Delay("00:00:00.3", parallel: true), Delay("00:00:00.6", parallel: true), Set("Done")));
        // Trace: page A adds 1 and jumps to page B at event 0, which adds 10, so N is 11. Done is
        // set straight after the two parallel delays start, so it is 1 while the manager is still
        // executing and the hero is held.
        rules.RunEvents(ExecutionTrigger.SystemTrigger);
        play.Do("wait 20");
        Assert.Equal(("11", "1"), (File("N"), File("Done")));
        Assert.True(rules.IsExecuting && Frozen(play));
        play.Do("wait 20");
        Assert.False(rules.IsExecuting);
        Assert.False(Frozen(play));
        // A second run skips both once events, so N stays 11; each is tracked under the collection
        // name, page name and event index.
        rules.RunEvents(ExecutionTrigger.SystemTrigger);
        play.Do("wait 1s");
        Assert.Equal("11", File("N"));
        Assert.Equal(new[] { "Rules-A-0", "Rules-B-0" }, DataManager.Instance.EventTrackingStructure.Keys.Where(key => key.StartsWith("Rules")).OrderBy(key => key));
        play.NoErrors();
    }

    [Fact]
    public void DialogManagerSkipsTypingThenClosesAndTimedBubblesIgnoreSubmit()
    {
        using var play = new Play();
        var rules = Rules(play, Page("Talk",
            Events.E<DialogEvent>(e => (e.Speaker, e.Text) = ("Calen", "A rather long line to type.")),
            Set("Closed"),
            Events.E<DialogEvent>(e => (e.Speaker, e.Text, e.DisplayForTime) = ("Calen", "Timed.", "00:00:01")),
            Set("Timed")));
        rules.RunEvents(ExecutionTrigger.SystemTrigger);
        // The first Enter finishes the typing and the second closes the line, but Closed is only
        // set after the wait that follows.
        play.Do("wait 20", "press Enter");
        Assert.Equal("A rather long line to type.", play.Text(Bubble));
        play.Do("press Enter");
        Assert.Null(File("Closed"));
        play.Do("wait 20");
        Assert.Equal("1", File("Closed"));
        // A bubble with DisplayForTime ignores both Enter presses; Timed is set, and the bubble
        // gone, only after its second has passed.
        play.Do("wait 20", "press Enter", "wait 40", "press Enter");
        Assert.Equal("Timed.", play.Text(Bubble));
        Assert.Null(File("Timed"));
        play.Do("wait 40");
        Assert.Equal("1", File("Timed"));
        Assert.Null(play.Text(Bubble));
        play.NoErrors();
    }

    [Fact]
    public void ChoicesRunEachVariableOperationAndJumpToAnotherPage()
    {
        using var play = new Play();
        // A choice given a page writes no variable, since its data structure is then empty, and
        // jumps instead; the others write K in File.
        ChoiceEvent Choose(VariableOperation operation, int value, string page = "", int id = -1) => Events.E<ChoiceEvent>(e => e.Choices.Add(Build.Asset<Choice>("Choice", c =>
            (c.Text, c.VariableDataStructure, c.VariableName, c.Operation, c.Value, c.ScriptJumpToEventPage, c.ScriptJumpToEventId) =
            (operation.ToString(), page == "" ? "File" : "", "K", operation, value, page, id))));
        var rules = Rules(play,
            Page("Choices", Choose(VariableOperation.Set, 7), Choose(VariableOperation.Add, 3), Choose(VariableOperation.Subtract, 4),
                Choose(VariableOperation.Multiply, 5), Choose(VariableOperation.Divide, 4), Choose(VariableOperation.Clear, 0), Choose(VariableOperation.Set, 0, "Jumped", 1)),
            Page("Jumped", Set("Skipped"), Set("Reached")));
        rules.RunEvents(ExecutionTrigger.SystemTrigger);
        // Each pass takes the only choice: Set 7 gives 7, Add 3 gives 10, Subtract 4 gives 6,
        // Multiply 5 gives 30, and Divide 4 gives 7, so the division drops the fraction.
        Next(Next(Next(Next(Next(play)))));
        Assert.Equal("7", File("K"));
        Next(Next(play));
        // Clear removes K, and the jump to event 1 of Jumped skips Set("Skipped") at index 0 and
        // runs only Set("Reached").
        Assert.Equal((null, null, "1"), (File("K"), File("Skipped"), File("Reached")));
        Assert.False(rules.IsExecuting);
        play.NoErrors();
    }

    [Fact]
    public void AChoiceWithEveryChoiceHiddenShowsNoSlotsAndThrowsNothing()
    {
        using var play = new Play();
        // The only choice requires K to equal 1, which is never set, so no choice is listed.
        var hidden = Build.Asset<Choice>("Hidden", c => (c.Text, c.Conditions) = ("Hidden", Events.Variable("File", "K", VariableComparisonOperation.Equals, 1)));
        Rules(play, Page("Hidden", Events.E<ChoiceEvent>(e => e.Choices.Add(hidden)))).RunEvents(ExecutionTrigger.SystemTrigger);
        play.Do("wait 3s");
        Assert.Null(play.Fact("choices"));
        play.NoErrors();
    }

    [Fact]
    public void DelaysEndByTimeOrWithTheMovementsAndANewDelayEndsThePendingOne()
    {
        using var play = new Play();
        var rules = Rules(play, Page("Wait",
            Move(MovementDirection.MoveLeft, 2, parallel: true),
            Events.E<DelayEvent>(e => e.WaitForMovementToStop = true),
            Set("Moved"),
            Delay("00:00:05", parallel: true),
            Delay("00:00:00.5"),
            Set("Waited")));
        rules.RunEvents(ExecutionTrigger.SystemTrigger);
        // Moved waits for the Runner's two-step parallel move to end rather than for any fixed
        // time.
        play.Do("wait 10");
        Assert.Null(File("Moved"));
        play.Do("wait 40");
        Assert.Equal("1", File("Moved"));
        Assert.Equal("(-18.53, 0.75) facing Left", play.Fact("Runner"));
        // Waited is set after about the half-second delay, not the five-second one, because
        // starting the new delay ends the pending parallel delay.
        play.Do("wait 20");
        Assert.Null(File("Waited"));
        play.Do("wait 30");
        Assert.Equal("1", File("Waited"));
        Assert.False(rules.IsExecuting);
        play.NoErrors();
    }

    [Fact]
    public void MovementsArriveWithinHalfAUnitAndFaceAsAskedOrByTheHero()
    {
        using var play = new Play();
        var rules = Rules(play, Page("Moves",
            Events.E<ParallelMovementEvent>(),
            Events.E<MovementEvent>(e => (e.CharacterName, e.Direction, e.Steps, e.TargetName, e.FacingDirectionAfterMove) = ("Runner", MovementDirection.MoveRight, 3, "", FacingDirection.Right)),
            Delay("00:00:00.5"),
            Move(MovementDirection.FaceAwayFromPlayer),
            Delay("00:00:00.5"),
            Move(MovementDirection.FacePlayer)));
        rules.RunEvents(ExecutionTrigger.SystemTrigger);
        play.Do("wait 90");
        // After moving right three steps the Runner faces Right as asked; the hero is east of it
        // here, so facing away gives Left and facing the hero gives Right.
        Assert.Equal("(-14.50, 0.75) facing Right", play.Fact("Runner"));
        play.Do("wait 36");
        Assert.Equal("(-14.50, 0.75) facing Left", play.Fact("Runner"));
        play.Do("wait 36");
        Assert.Equal("(-14.50, 0.75) facing Right", play.Fact("Runner"));
        play.NoErrors();
    }
}
