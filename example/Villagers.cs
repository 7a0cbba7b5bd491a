/*
 * Defines the village's items, portraits and event content as data. RegisterResources creates the
 * Apple and Sword items, two message collections and two portraits, and registers each under a
 * resource path. Build then places villagers and things, each carrying a collection of event
 * pages, plus a script object whose AutoRun page does variable arithmetic. Small builders such as
 * Say, Line, Items, Move and Pick each fill one event or choice through E or Asset. AddFacts reads
 * the live scene back into the text facts Session prints: positions, bubbles, portraits, choices,
 * images, inventory, variables and running event managers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameScripts.EventManagers;
using UnityEngine;
using UnityEngine.UI;
using static Build;
using static Events;

/// <summary>
/// The villagers and objects of GalanorVillage, with the event pages they carry: Mira's bubbles
/// (x 3), the signpost (Up, x 6), the well (Down, x 9), the elder's conversation and choices
/// (x 24), the merchant's items (x 27), the puddle (WalkOver once Mira is met, x 29), the child's event rules
/// (x -13), the runner's movements (x -17) and the arrival bookkeeping (AutoRun).
/// </summary>
public static class Villagers
{
    /// <summary>
    /// Set by RegisterResources and used by Build for item events and the elder's HasItem
    /// condition. If RegisterResources has not run first, both are still null when Build uses them.
    /// </summary>
    private static Item apple, sword;

    public static void RegisterResources()
    {
        apple = MakeItem("Apple", "A red apple.", Collection("AppleUse", Page("Eat", ExecutionTrigger.Interaction, Message("You eat the apple. Crisp and sweet!"))));
        sword = MakeItem("Sword", "Your father's sword.", null);
        sword.DenyDrop = true;
        Resources.Register("Events/CannotUse", Collection("CannotUse", Page("CannotUse", ExecutionTrigger.Interaction, Message("That cannot be used now."))));
        Resources.Register("Events/CannotDrop", Collection("CannotDrop", Page("CannotDrop", ExecutionTrigger.Interaction, Message("You cannot drop that."))));
        // Both portraits offer the expressions Normal and Smile and the arm poses Normal and
        // Raised. These are the names the elder's ConversationSetExpressionEvent uses.
        Resources.Register("Prefabs/Portraits/Elder-P", Portrait("Elder-P", new[] { "Normal", "Smile" }, new[] { "Normal", "Raised" }));
        Resources.Register("Prefabs/Portraits/Calen-P", Portrait("Calen-P", new[] { "Normal", "Smile" }, new[] { "Normal", "Raised" }));
    }

    private static Item MakeItem(string name, string description, EventCollection collection)
    {
        var item = Asset<Item>(name, i =>
        {
            i.Name = name;
            i.Description = description;
            // Sprites are named after the item: for the apple, a 16 by 16 "AppleThumbnail" and a
            // 32 by 32 "Apple". The Sword is built with no event collection.
            i.Thumbnail = Art.Sprite(name + "Thumbnail", 16, 16);
            i.Image = Art.Sprite(name, 32, 32);
            i.EventCollection = collection;
        });
        // Registered under Items/<name>, the same path the village chest loads from.
        Resources.Register("Items/" + name, item);
        return item;
    }

    private static GeneralMessageEvent Message(string text) => E<GeneralMessageEvent>(e => e.Text = text);

    /// <summary>
    /// The more callback runs after the standard fields are set, so it can override them or add
    /// settings such as DisplayForTime and RunInParallel.
    /// </summary>
    private static DialogEvent Say(string speaker, string text, SpeakerBubbleType type = SpeakerBubbleType.Speech, Action<DialogEvent> more = null) =>
        E<DialogEvent>(e =>
        {
            e.Speaker = speaker;
            e.Text = text;
            e.SpeakerBubbleType = type;
            more?.Invoke(e);
        });

    private static ConversationDialogEvent Line(string speaker, string text) =>
        E<ConversationDialogEvent>(e => { e.Speaker = speaker; e.Text = text; });

    private static ItemManipulationEvent Items(Item item, ItemManipulationOperation operation, int quantity, bool show = true) =>
        E<ItemManipulationEvent>(e =>
        {
            e.Item = item;
            e.ItemManipulationOperation = operation;
            e.Quantity = quantity;
            e.ShowItemObtained = show;
        });

    /// <summary>
    /// Defaults are one step, no target and speed 4. The target names a scene object, as the
    /// runner's MoveToTarget and WarpToTarget moves use.
    /// </summary>
    private static MovementEvent Move(string character, MovementDirection direction, float steps = 1, string target = "", float speed = 4) =>
        E<MovementEvent>(e =>
        {
            e.CharacterName = character;
            e.Direction = direction;
            e.Steps = steps;
            e.TargetName = target;
            e.Speed = speed;
        });

    /// <summary>
    /// Each choice stores a Set of value into structure.variable, plus an optional jump to a page
    /// and event id. The defaults are empty strings, value 0, id -1 and no conditions, and the
    /// asset is named by the choice text.
    /// </summary>
    private static Choice Pick(string text, string structure = "", string variable = "", int value = 0, string page = "", int id = -1, Conditions conditions = null) =>
        Asset<Choice>(text, c =>
        {
            c.Text = text;
            c.VariableDataStructure = structure;
            c.VariableName = variable;
            c.Operation = VariableOperation.Set;
            c.Value = value;
            c.ScriptJumpToEventPage = page;
            c.ScriptJumpToEventId = id;
            c.Conditions = conditions;
        });

    private static EventPage Once(EventPage page)
    {
        // Changes the page in place and returns it, so Once can wrap a Page call inline. With does
        // the same for a single event.
        page.ExecutionType = ExecutionType.RunOnlyOnce;
        return page;
    }

    private static T With<T>(T gameEvent, Action<T> setup) where T : BaseEvent
    {
        setup(gameEvent);
        return gameEvent;
    }

    public static void Build()
    {
        // Characters stand at y 0.75, the hero's starting height, above ground whose top is at 0.
        var ground = 0.75f;
        // MiraHello has no condition and ends by setting MetMira to 1, which the MiraAgain page's
        // condition checks. MiraAgain's last bubble closes after one second and runs in parallel
        // with what follows.
        Villager("Mira", new Vector3(3, ground), Collection("MiraEvents",
            Page("MiraHello", ExecutionTrigger.Interaction,
                Say("Mira", "Hello, Calen!"),
                Say("Mira", "The elder waits past the hill."),
                Say("Calen", "She seems kind.", SpeakerBubbleType.Thought),
                Say("Mira", "Psst... the merchant has apples.", SpeakerBubbleType.Whisper),
                Say("Mira", "Good luck!", SpeakerBubbleType.Shout),
                Var("File", "MetMira", VariableOperation.Set, 1)),
            Page("MiraAgain", ExecutionTrigger.Interaction, Variable("File", "MetMira", VariableComparisonOperation.Equals, 1), ExecutionType.Infinite,
                Say("Mira", "Back again?"),
                Say("Mira", "Bye!", SpeakerBubbleType.Speech, e => { e.DisplayForTime = "00:00:01"; e.RunInParallel = true; }))));

        // Both pages are triggered by Up. SignFresh carries a play-time condition of before
        // 00:00:20.
        Thing("Signpost", new Vector3(6, ground), Collection("SignpostEvents",
            Page("Sign", ExecutionTrigger.Up, Message("Galanor Village. The hill road runs east.")),
            Page("SignFresh", ExecutionTrigger.Up, PlayTime(PlayTimeComparisonOperation.Before, "00:00:20"), ExecutionType.Infinite,
                Message("Wet paint! Galanor Village."))), Emote("EmoteRead"));

        // Down on the well shows a narration and then a 320 by 180 image.
        Thing("Well", new Vector3(9, ground), Collection("WellEvents",
            Page("Peer", ExecutionTrigger.Down,
                E<NarrationEvent>(e => e.Text = "You peer into the old well..."),
                E<DisplayImageEvent>(e => e.ImageToDisplay = Art.Sprite("WellDepths", 320, 180)))), Emote("EmoteLook"));

        // The conversation puts the two portraits on Left and Right, facing each other, and sets
        // the elder's expression before the lines. Choice two jumps to ElderTalk at event 4,
        // counting from 0, which is "Welcome, young Calen." Choice three is offered only when
        // holding at least one apple. Choices one and three set ElderHelp to 1 and 2, and either
        // value meets ElderThanks' condition of above 0.
        Villager("Elder", new Vector3(24, ground), Collection("ElderEvents",
            Page("ElderTalk", ExecutionTrigger.Interaction,
                E<ConversationStartEvent>(),
                E<ConversationSetCharacterEvent>(e => { e.Character = "Elder-P"; e.Location = ConversationLocation.Left; e.FacingDirection = FacingDirection.Right; }),
                E<ConversationSetCharacterEvent>(e => { e.Character = "Calen-P"; e.Location = ConversationLocation.Right; e.FacingDirection = FacingDirection.Left; }),
                E<ConversationSetExpressionEvent>(e => { e.Character = "Elder-P"; e.Expression = "Smile"; e.LeftArmChange = "Raised"; e.RightArmChange = "Normal"; }),
                Line("Elder-P", "Welcome, young Calen."),
                Line("Calen-P", "Can I help the village?"),
                E<ChoiceEvent>(e => e.Choices.AddRange(new[]
                {
                    Pick("I will help.", "File", "ElderHelp", 1),
                    Pick("Say that again?", page: "ElderTalk", id: 4),
                    Pick("Have an apple.", "File", "ElderHelp", 2, conditions: HasItem(apple, 1)),
                })),
                Line("Elder-P", "So be it."),
                E<ConversationEndEvent>()),
            Page("ElderThanks", ExecutionTrigger.Interaction, Variable("File", "ElderHelp", VariableComparisonOperation.GreaterThan, 0), ExecutionType.Infinite,
                Say("Elder", "Thank you, Calen.", SpeakerBubbleType.Speech, e => e.DisplayForTime = "00:00:01"))));

        // MerchantGive runs once, adding two apples and a sword with the item-obtained screen
        // shown. MerchantTrade requires at least one apple and removes one without that screen.
        Villager("Merchant", new Vector3(27, ground), Collection("MerchantEvents",
            Once(Page("MerchantGive", ExecutionTrigger.Interaction,
                Say("Merchant", "Take these, friend."),
                Items(apple, ItemManipulationOperation.Add, 2),
                Items(sword, ItemManipulationOperation.Add, 1))),
            Page("MerchantTrade", ExecutionTrigger.Interaction, HasItem(apple, 1), ExecutionType.Infinite,
                Say("Merchant", "Spare an apple?"),
                Items(apple, ItemManipulationOperation.Remove, 1, false),
                Message("You hand over an apple."))));

        // Dry until Mira has been met, so walks to the world's objects further east pass freely.
        Thing("Puddle", new Vector3(29, 0.25f), Collection("PuddleEvents",
            Page("Dry", ExecutionTrigger.WalkOver),
            Page("Splash", ExecutionTrigger.WalkOver, Variable("File", "MetMira", VariableComparisonOperation.Equals, 1), ExecutionType.RunOnlyOnce,
                Say("Calen", "My boots are soaked!", SpeakerBubbleType.Shout, e => e.DisplayForTime = "00:00:01"))));

        // ChildPlay jumps to ChildRules at event 1, so both "(never said)" lines are skipped: the
        // one after the jump and event 0 of ChildRules. Setting Tag to 1 forces an execution
        // restart. In ChildTag, the shout event itself is marked RunOnlyOnce with
        // ForceNewInteraction.
        Villager("Child", new Vector3(-13, ground), Collection("ChildEvents",
            Page("ChildPlay", ExecutionTrigger.Interaction,
                E<CommentEvent>(e => e.Text = "The child asks to play, then jumps to the rules."),
                Say("Child", "Want to play tag?"),
                E<ScriptJumpEvent>(e => { e.JumpToEventPage = "ChildRules"; e.JumpToEventId = 1; }),
                Say("Child", "(never said)")),
            Page("ChildRules", ExecutionTrigger.Interaction,
                Say("Child", "(never said either)"),
                Say("Child", "No running away!"),
                Var("File", "Tag", VariableOperation.Set, 1, e => e.ForceExecutionRestart = true)),
            Page("ChildTag", ExecutionTrigger.Interaction, Variable("File", "Tag", VariableComparisonOperation.Equals, 1), ExecutionType.Infinite,
                Say("Child", "Tag, you're it!", SpeakerBubbleType.Shout, e => { e.ExecutionType = ExecutionType.RunOnlyOnce; e.ForceNewInteraction = true; }),
                Say("Child", "Again tomorrow!"))));

        // RunnerMark at x -19 and RunnerHome at x -17, the runner's own start, are the targets of
        // the MoveToTarget and WarpToTarget moves below.
        Obj("RunnerMark", null, new Vector3(-19, ground));
        Obj("RunnerHome", null, new Vector3(-17, ground));
        // The first leftward move runs in parallel with the timed bubble, and the next DelayEvent
        // waits for movement to stop. Then the runner moves right 2, walks to the mark, warps
        // home, faces right, left, right and then away from the player. After a one-second wait,
        // the runner moves left 2 while Calen moves right 2 at speed 2, together.
        var runnerPage = Page("RunnerGo", ExecutionTrigger.Interaction,
            Say("Runner", "Watch me run!"),
            Say("Runner", "Here I go!", more: e => { e.DisplayForTime = "00:00:01"; e.RunInParallel = true; }),
            With(Move("Runner", MovementDirection.MoveLeft, 2), e => e.RunInParallel = true),
            E<DelayEvent>(e => e.WaitForMovementToStop = true),
            Move("Runner", MovementDirection.MoveRight, 2),
            Move("Runner", MovementDirection.MoveToTarget, target: "RunnerMark"),
            Move("Runner", MovementDirection.WarpToTarget, target: "RunnerHome"),
            Move("Runner", MovementDirection.FaceRight),
            Move("Runner", MovementDirection.FaceLeft),
            Move("Runner", MovementDirection.FaceRight),
            Move("Runner", MovementDirection.FaceAwayFromPlayer),
            E<DelayEvent>(e => e.DelayTime = "00:00:01"),
            E<ParallelMovementEvent>(e => e.EventsToRun.AddRange(new[] { Move("Runner", MovementDirection.MoveLeft, 2), Move("Calen", MovementDirection.MoveRight, 2, speed: 2) })),
            Move("Runner", MovementDirection.FacePlayer));
        runnerPage.ChangeCharacterFacing = false;
        Villager("Runner", new Vector3(-17, ground), Collection("RunnerEvents", runnerPage));

        // The script object sits at y -10 and gets its EventManager directly, not through Villager
        // or Thing.
        var script = Obj("VillageScript", null, new Vector3(0, -10));
        // The 1.2 second delay comes before every variable step. Scratch is set and then cleared,
        // and Visits is kept in the System structure rather than File.
        Add<EventManager>(script).EventCollection = Collection("VillageScriptEvents",
            Once(Page("Arrival", ExecutionTrigger.AutoRun,
                E<CommentEvent>(e => e.Text = "Bookkeeping once the fade-in is over: coins 10 + 5 - 3, * 2, / 4 = 6."),
                E<DelayEvent>(e => e.DelayTime = "00:00:01.2"),
                Var("File", "Coins", VariableOperation.Set, 10),
                Var("File", "Coins", VariableOperation.Add, 5),
                Var("File", "Coins", VariableOperation.Subtract, 3),
                Var("File", "Coins", VariableOperation.Multiply, 2),
                Var("File", "Coins", VariableOperation.Divide, 4),
                Var("File", "Scratch", VariableOperation.Set, 1),
                Var("File", "Scratch", VariableOperation.Clear),
                Var("System", "Visits", VariableOperation.Add, 1))));
    }

    /// <summary>
    /// The runner's position and facing, the emote over the hero, the bubble's sprite, the
    /// portraits on their slots, the shown image, the items, the variables and who runs events.
    /// </summary>
    public static void AddFacts(Dictionary<string, string> facts, Player player)
    {
        // Each fact is added only when its source exists. A scene without a runner, dialog or data
        // manager just yields fewer keys, and Session prints those keys as gone.
        var runner = GameObject.Find("Runner");
        if (runner != null)
        {
            var position = runner.transform.position;
            facts["Runner"] = $"({World.F(position.x)}, {World.F(position.y)}) facing {runner.GetComponent<Character>().FacingDirection}";
        }

        var emote = player?.EmoteLocation;
        // The emote is the first child of the hero's emote location, with "(Clone)" removed from
        // its name. It is reported only while that location is active in the hierarchy.
        if (emote != null && emote.activeInHierarchy && emote.transform.childCount > 0) facts["emote"] = emote.transform.GetChild(0).name.Replace("(Clone)", "");

        var dialog = UnityEngine.Object.FindObjectOfType<DialogManager>();
        // Bubble facts appear only while the dialog canvas is visible, meaning its alpha is above
        // 0. A negative x scale on the bubble image is reported as flipped.
        if (dialog != null && Get<CanvasGroup>(dialog, "canvasGroup").alpha > 0)
        {
            var bubble = Get<Image>(dialog, "dialogBoxImage");
            facts["bubble"] = bubble.sprite?.name;
            var box = Get<Transform>(dialog, "dialogBox").position;
            facts["bubble place"] = $"({World.F(box.x)}, {World.F(box.y)}){(bubble.transform.localScale.x < 0 ? " flipped" : "")}";
        }

        var overlay = GameObject.Find("ConversationManager/ConversationCanvas/Overlay");
        // A missing overlay gives an empty sequence instead of a loop over null. Slots without a
        // PortraitProperties child are skipped.
        foreach (var slot in overlay?.transform.Cast<Transform>() ?? Enumerable.Empty<Transform>())
        {
            var portrait = slot.childCount > 0 ? slot.GetChild(0).GetComponent<PortraitProperties>() : null;
            if (portrait == null) continue;
            // Names the first active child of a group of parts, or "none" when no child is active.
            string Shown(Transform parts) => parts.Cast<Transform>().FirstOrDefault(part => part.gameObject.activeSelf)?.name ?? "none";
            facts["portrait " + slot.name] = $"{portrait.name.Replace("(Clone)", "")} {Shown(portrait.Expressions)}, arms {Shown(portrait.LeftArm)}/{Shown(portrait.RightArm)}, " +
                $"tint {World.F(portrait.GetComponent<Image>().color.r)}, scale {World.F(portrait.transform.localScale.x)}";
        }

        // The choice slots share one path, so the list is told here, the selected one marked.
        var choices = GameObject.Find("ChoiceManager/ChoiceCanvas/Choices/ChoiceList");
        // The list is reported only when it has slots and its canvas group is visible. The
        // selected slot gets "> " before its text.
        if (choices != null && choices.transform.childCount > 0 && choices.GetComponentInParent<CanvasGroup>().alpha > 0)
        {
            var selected = UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject;
            facts["choices"] = string.Join(" | ", choices.transform.Cast<Transform>().Select(slot =>
                (slot.gameObject == selected ? "> " : "") + slot.GetComponentInChildren<Text>().text));
        }

        var image = GameObject.Find("GeneralMessageManager/MessageCanvas/Image/Display");
        if (image != null) facts["image"] = image.GetComponent<Image>().sprite?.name;

        var data = DataManager.Instance;
        if (data != null)
        {
            // The inventory reads as "Name xQuantity" joined by commas; for example, after the
            // merchant's gift it starts "Apple x2, Sword x1". File variables are listed as
            // key=value pairs.
            if (data.InventoryData.Count > 0) facts["items"] = string.Join(", ", data.InventoryData.Select(item => $"{item.Name} x{item.Quantity}"));
            var file = data.DataStructures.FindByName("File");
            if (file != null && file.Count > 0) facts["variables"] = string.Join(", ", file.Select(pair => $"{pair.Key}={pair.Value}"));
            if (data.SystemDataStructure.TryGetValue("Visits", out var visits)) facts["visits"] = visits.ToString(CultureInfo.InvariantCulture);
        }

        // Lists by name every EventManager whose IsExecuting is true at this moment.
        var running = UnityEngine.Object.FindObjectsOfType<EventManager>().Where(manager => manager.IsExecuting).Select(manager => manager.name).ToList();
        if (running.Count > 0) facts["events running"] = string.Join(", ", running);
    }
}
