using System;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the event assets a scene's objects carry (collections, pages, events, conditions) and
/// the villagers that carry them, as the editor would have saved them.
/// </summary>
public static class Events
{
    public static T E<T>(Action<T> setup = null) where T : BaseEvent
    {
        var gameEvent = ScriptableObject.CreateInstance<T>();
        gameEvent.Name = typeof(T).Name;
        gameEvent.name = typeof(T).Name;
        setup?.Invoke(gameEvent);
        return gameEvent;
    }

    public static VariableEvent Var(string structure, string name, VariableOperation operation, int value = 0, Action<VariableEvent> more = null) =>
        E<VariableEvent>(e =>
        {
            e.VariableDataStructure = structure;
            e.VariableName = name;
            e.Operation = operation;
            e.Value = value;
            more?.Invoke(e);
        });

    /// <summary>A page whose events get the ids 0, 1, 2... in the order given.</summary>
    public static EventPage Page(string name, ExecutionTrigger trigger, params BaseEvent[] events) =>
        Page(name, trigger, null, ExecutionType.Infinite, events);

    public static EventPage Page(string name, ExecutionTrigger trigger, Conditions conditions, ExecutionType executionType, params BaseEvent[] events)
    {
        var page = Asset<EventPage>(name, p =>
        {
            p.Name = name;
            p.ExecutionTrigger = trigger;
            p.Conditions = conditions;
            p.ExecutionType = executionType;
        });
        for (var id = 0; id < events.Length; id++)
        {
            events[id].Id = id;
            page.Events.Add(events[id]);
        }

        return page;
    }

    public static EventCollection Collection(string name, params EventPage[] pages) =>
        Asset<EventCollection>(name, collection => collection.EventPages.AddRange(pages));

    public static Conditions Variable(string structure, string variable, VariableComparisonOperation operation, int value) =>
        Asset<Conditions>("Conditions", conditions => conditions.VariableConditions.Add(Asset<VariableEventCondition>("Condition", condition =>
        {
            condition.FirstVariableDataStructure = structure;
            condition.FirstVariableName = variable;
            condition.CompareOperation = operation;
            condition.CompareAgainstValue = value;
        })));

    /// <summary>The emote prefab that shows over the hero when an interactable is in reach.</summary>
    public static GameObject Emote(string name) =>
        Engine.CreateAsset(() =>
        {
            var emote = Obj(name, null, typeof(SpriteRenderer));
            emote.GetComponent<SpriteRenderer>().sprite = Art.Sprite(name, 8, 8);
            return emote;
        });

    /// <summary>
    /// A villager: a character with sprite, animator (Idle and Walking layers), a trigger the
    /// hero's hit boxes find (its capsule), a DialogPosition for speech bubbles and an EventManager with the
    /// collection.
    /// </summary>
    public static GameObject Villager(string name, Vector3 position, EventCollection collection, NPCMovementType movement = NPCMovementType.Fixed)
    {
        var villager = Obj(name, null, position, typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(CapsuleCollider2D));
        villager.layer = LayerMask.NameToLayer("NPC");
        villager.GetComponent<SpriteRenderer>().sprite = Art.Sprite(name, 16, 24);
        villager.GetComponent<Rigidbody2D>().gravityScale = 0;
        var body = villager.GetComponent<CapsuleCollider2D>();
        body.size = new Vector2(1f, 1.5f);
        body.isTrigger = true;
        var controller = new RuntimeAnimatorController(name);
        controller.AddClip("Idle", 1f, true).AddClip("Walking", 1f, true);
        controller.layers.Clear();
        controller.AddLayer("Idle");
        controller.AddLayer("Walking");
        villager.GetComponent<Animator>().runtimeAnimatorController = controller;
        Obj("DialogPosition", villager.transform, new Vector3(0, 1.5f, 0));
        Add<NPC>(villager, ("MovementType", movement), ("FacingDirection", FacingDirection.Left));
        if (collection != null)
        {
            var manager = Add<EventManager>(villager);
            manager.EventCollection = collection;
            manager.EmoteDisplay = Emote("EmoteTalk");
        }

        return villager;
    }

    public static Conditions HasItem(Item item, int quantity) =>
        Asset<Conditions>("Conditions", conditions => conditions.ItemConditions.Add(Asset<ItemEventCondition>("Condition", condition =>
        {
            condition.RequiredItem = item;
            condition.RequiredQuantity = quantity;
            condition.ItemLocation = ItemLocationRequirement.ItemHeldInInventory;
        })));

    public static Conditions PlayTime(PlayTimeComparisonOperation operation, string start) =>
        Asset<Conditions>("Conditions", conditions => conditions.PlayTimeConditions.Add(Asset<PlayTimeEventCondition>("Condition", condition =>
        {
            condition.ComparisonOperation = operation;
            condition.StartTime = start;
            condition.EndTime = string.Empty;
        })));

    /// <summary>An object (no character) with a trigger box the hero's hit boxes find and an EventManager.</summary>
    public static GameObject Thing(string name, Vector3 position, EventCollection collection, GameObject emote = null)
    {
        var thing = Obj(name, null, position, typeof(BoxCollider2D));
        thing.GetComponent<BoxCollider2D>().isTrigger = true;
        var manager = Add<EventManager>(thing);
        manager.EventCollection = collection;
        manager.EmoteDisplay = emote;
        return thing;
    }

    /// <summary>
    /// A conversation portrait prefab (Prefabs/Portraits/name): an Image with PortraitProperties
    /// whose Expressions, LeftArm and RightArm hold the named parts, the first of each shown.
    /// </summary>
    public static GameObject Portrait(string name, string[] expressions, string[] arms) =>
        Engine.CreateAsset(() =>
        {
            var portrait = Obj(name, null, typeof(RectTransform), typeof(Image));
            Transform Parts(string part, string[] names)
            {
                var parent = Obj(part, portrait.transform, typeof(RectTransform)).transform;
                foreach (var child in names)
                {
                    Obj(child, parent, typeof(RectTransform), typeof(Image)).SetActive(child == names[0]);
                }

                return parent;
            }

            Add<PortraitProperties>(portrait,
                ("Expressions", Parts("Expressions", expressions)),
                ("LeftArm", Parts("LeftArm", arms)),
                ("RightArm", Parts("RightArm", arms)));
            return portrait;
        });
}
