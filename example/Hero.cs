using UnityEngine;
using static Build;

/// <summary>
/// The engine's part of the hero: it hands the Player map of InputActions to PlayerInputHandler
/// while the hero is enabled, as the scene's input component does.
/// </summary>
public class PlayerInputWiring : MonoBehaviour
{
    private InputActions inputActions;

    private void OnEnable()
    {
        inputActions ??= new InputActions();
        inputActions.Player.SetCallbacks(GetComponent<PlayerInputHandler>());
        inputActions.Player.Enable();
    }

    private void OnDisable()
    {
        inputActions.Player.Disable();
    }
}

/// <summary>The hero "Calen" with body, feet, sprite, animator, emote point and hit boxes.</summary>
public static class Hero
{
    public static GameObject Build(Vector3 position)
    {
        var hero = Obj("Calen", null, position, typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(SpriteRenderer), typeof(Animator));
        hero.tag = "Player";
        hero.layer = LayerMask.NameToLayer("Player");
        hero.GetComponent<Rigidbody2D>().gravityScale = 5;
        var feet = hero.GetComponent<CapsuleCollider2D>();
        feet.size = new Vector2(0.5f, 1.5f);
        hero.GetComponent<SpriteRenderer>().sprite = Art.Sprite("Calen", 16, 24);
        hero.GetComponent<Animator>().runtimeAnimatorController = Art.Hero();

        var emoteLocation = Obj("EmoteLocation", hero.transform, new Vector3(0, 1.25f, 0));
        Obj("DialogPosition", hero.transform, new Vector3(0, 1.5f, 0));
        foreach (var (side, x) in new[] { (FacingDirection.Left, -0.6f), (FacingDirection.Right, 0.6f) })
        {
            var hitBox = Obj("HitBox" + side, hero.transform, typeof(BoxCollider2D));
            var box = hitBox.GetComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(0.7f, 1f);
            box.offset = new Vector2(x, 0);
            Add<HitBoxDetector>(hitBox, ("HitBoxLocation", side));
        }

        Add<PlayerInputHandler>(hero);
        Add<Player>(hero,
            ("feetCollider", feet),
            ("GroundDefinition", (LayerMask)LayerMask.GetMask("Ground")),
            ("EmoteLocation", emoteLocation),
            ("fullFriction", new PhysicsMaterial2D("FullFriction") { friction = 1 }),
            ("noFriction", new PhysicsMaterial2D("NoFriction") { friction = 0 }),
            ("JumpSound", Art.Clip("Jump")),
            ("VoiceClip", Art.Clip("CalenVoice")));
        Add<PlayerInputWiring>(hero);
        return hero;
    }
}
