/*
 * Shared base for the player and NPCs that keeps a facing side and shows it through the
 * SpriteRenderer's flipX, with Right drawn unflipped. The FacingDirection setter turns the
 * relative values FacePlayer and FaceAwayFromPlayer into Left or Right from the player's x
 * position. CheckIfShouldFlip turns a signed x input into a flip and a direction animator
 * parameter. ActivateLayer leaves a single animator layer weighted. Animator and Body have
 * protected setters and are assigned by Player and NPC in Awake.
 */
using System.Linq;
using UnityEngine;

public class Character : MonoBehaviour
{
    public Animator Animator { get; protected set; }

    public Rigidbody2D Body { get; protected set; }

    public bool ExecutingMovementEvent { get; set; }

    public Vector3 CurrentVelocity;

    public float Speed = 2f;

    public bool ExecutingEvents;

    [SerializeField]
    private FacingDirection facingDirection;

    public FacingDirection FacingDirection {
        get {
            return facingDirection;
        }

        set {
            // FacePlayer and FaceAwayFromPlayer are never stored. SetFacingDirectionBasedOnPlayer
            // sets this property again with Left or Right, and when the player's x equals this
            // object's x it stores nothing, so the old side stays.
            if(value == FacingDirection.FacePlayer || value == FacingDirection.FaceAwayFromPlayer) {
                SetFacingDirectionBasedOnPlayer(value == FacingDirection.FacePlayer);
            } else {
                facingDirection = value;
            }
            UpdateSpriteDirection();
        }
    }

    protected Vector2 movementWorkspace;

    public AudioClip VoiceClip;

    public bool WalkBackwards;

    // Activates a specific animation for the character
    public void ActivateLayer(string layerName){
        // An unknown name gives -1, so no layer is raised and the loop below zeroes every layer,
        // the base layer included.
        var layerIndex = Animator.GetLayerIndex(layerName);
        if (layerIndex > -1) {
            Animator.SetLayerWeight(layerIndex, 1);
        }

        // Reset all other animations back to normal
        for (var i = 0; i < Animator.layerCount; i++) {
            if (i != layerIndex) {
                Animator.SetLayerWeight(i, 0);
            }
        }
    }

    // Checks if the character should be flipped (default is facing right)
    public void CheckIfShouldFlip(int xInput)
    {
        // Flipping is allowed only when no event is running, or when an event is driving movement.
        if (!ExecutingEvents || ExecutingMovementEvent) {
            if (WalkBackwards) {
                // With WalkBackwards the sprite faces against the input; for example xInput -1
                // makes it face Right. An xInput of 0 never flips.
                if ((xInput < 0 && FacingDirection != FacingDirection.Right)
                || (xInput > 0 && FacingDirection != FacingDirection.Left)) {
                    Flip();
                }

                // The float is written only if the animator is active, declares a parameter named
                // direction, and holds a different value.
                if (Animator.isActiveAndEnabled && Animator.parameters.Any(param => param.name == "direction") && Animator.GetFloat("direction") != -1) {
                    Animator.SetFloat("direction", -1);
                }
            } else {
                if ((xInput > 0 && FacingDirection != FacingDirection.Right)
                || (xInput < 0 && FacingDirection != FacingDirection.Left)) {
                    Flip();
                }

                if (Animator.isActiveAndEnabled && Animator.parameters.Any(param => param.name == "direction") && Animator.GetFloat("direction") != 1) {
                    Animator.SetFloat("direction", 1);
                }
            }
        }
    }

    // Flips the characters direction
    private void Flip()
    {
        // Only Right and Left swap, and any other stored value stays. The setter already redraws,
        // so the call below repeats that.
        if (FacingDirection == FacingDirection.Right)
        {
            FacingDirection = FacingDirection.Left;
        }
        else if (FacingDirection == FacingDirection.Left)
        {
            FacingDirection = FacingDirection.Right;
        }
        UpdateSpriteDirection();
    }

    // Has a character face towards or away from the player
    public void SetFacingDirectionBasedOnPlayer(bool faceTowards = true)
    {
        Player player = Player.Instance;

        // Player's X position is greater than NPC's X position
        if (player.transform.position.x > transform.position.x) {
            FacingDirection = faceTowards ? FacingDirection.Right : FacingDirection.Left;
        }
        // Player's X position is less than NPC's X position
        else if (player.transform.position.x < transform.position.x) {
            FacingDirection = faceTowards ? FacingDirection.Left : FacingDirection.Right;
        }
    }

    /// <summary>
    /// Every side except Right sets flipX. A SpriteRenderer is needed on the same object.
    /// </summary>
    private void UpdateSpriteDirection() {
        var spriteRenderer = GetComponent<SpriteRenderer>();

        if (FacingDirection == FacingDirection.Right) { 
            spriteRenderer.flipX = false;
        } else {
            spriteRenderer.flipX = true;
        }
    }
}
