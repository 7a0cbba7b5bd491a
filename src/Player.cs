using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Player : Character
{
    /// <summary>
    /// Searches the scene on every access, so callers in hot paths pay a lookup each time.
    /// </summary>
    public static Player Instance => FindObjectOfType<Player>();

    public PlayerInputHandler PlayerInputHandler { get; private set; }

    public PlayerStateMachine PlayerStateMachine { get; private set; }

    public IdleState IdleState { get; private set; }

    public WalkState WalkState { get; private set; }

    public RunState RunState { get; private set; }

    public RunStopState RunStopState { get; private set; }

    public JumpState JumpState { get; private set; }

    public InAirState InAirState { get; private set; }

    public LandingState LandingState { get; private set; }

    public ClimbingLadderState ClimbingLadderState { get; private set; }

    public KneelingState KneelingState { get; private set; }

    public AudioClip JumpSound;

    public bool CanJump;

    public bool CanMove;

    // Hit box detection
    public Dictionary<FacingDirection, List<Interactable>> CollidingWith;

    // Move speed
    public float ClimbingSpeed = 2f;

    // Used to show moving vs idle sprite
    [SerializeField]
    public string CurrentState;

    // Location where emotes appear
    public GameObject EmoteLocation;

    [SerializeField]
    protected CapsuleCollider2D feetCollider;

    // Used with determining if on slope, used to give full friction when on a slope
    [SerializeField]
    private PhysicsMaterial2D fullFriction;

    [SerializeField]
    protected float GroundCheckRadius = 0.5f;

    // Jump velocity, so the character can actually jump
    public float JumpVelocity = 15;

    [SerializeField]
    public LayerMask GroundDefinition;

    [SerializeField]
    private bool isGrounded;

    [SerializeField]
    public bool IsOnLadder;

    [SerializeField]
    private bool isOnSlope;

    // Running speed
    public float RunningSpeed = 7f;

    // Check to see how far the slope is to see if the character can move
    [SerializeField]
    public float SlopeCheckDistance = 2;

    private SoundManager soundManager;

    // No friction when character isn't moving on ground
    [SerializeField]
    private PhysicsMaterial2D noFriction;

    private Vector2 slopeNormalPerp;

    // Walking speed
    public float WalkingSpeed = 5f;

    // Allows the player to move
    public void AllowMovement(bool refreshControls = false) {
        PlayerInputHandler.DiscardPlayerInput = false;

        // Null-conditional here is after PlayerInputHandler was already dereferenced above, so it
        // only guards nothing.
        PlayerInputHandler?.UseJumpInput();

        CanMove = true;
        CanJump = true;

        // Emotes are hidden while movement is denied and shown again here.
        EmoteLocation.SetActive(true);
        OSCManager.Instance?.RefreshControls(refreshControls);
    }
    
    private void Awake()
    {
        Animator = GetComponent<Animator>();
        Body = GetComponent<Rigidbody2D>();
        PlayerInputHandler = GetComponent<PlayerInputHandler>();
        soundManager = FindObjectOfType<SoundManager>();

        PlayerStateMachine = new PlayerStateMachine();

        IdleState = new IdleState(this, PlayerStateMachine);
        WalkState = new WalkState(this, PlayerStateMachine);
        RunState = new RunState(this, PlayerStateMachine);
        RunStopState = new RunStopState(this, PlayerStateMachine);
        JumpState = new JumpState(this, PlayerStateMachine);
        InAirState = new InAirState(this, PlayerStateMachine);
        LandingState = new LandingState(this, PlayerStateMachine);
        ClimbingLadderState = new ClimbingLadderState(this, PlayerStateMachine);
        KneelingState = new KneelingState(this, PlayerStateMachine);

        // Only Left and Right keys exist, so indexing CollidingWith with any other facing throws.
        CollidingWith = new Dictionary<FacingDirection, List<Interactable>>();
        CollidingWith.Add(FacingDirection.Left, new List<Interactable>());
        CollidingWith.Add(FacingDirection.Right, new List<Interactable>());
    }

    // Checks if the player is colliding with an interactable
    public Interactable CheckForInteractable() {
        Interactable foundInteractable = null;
        // Only objects on the side the player faces are considered.
        var objectsFound = CollidingWith[FacingDirection];

        // Event managers as NPCs should be chosen first
        foreach (var interactable in objectsFound) {
            // An EventManager that sits on a character (an NPC) wins over other objects on that
            // side.
            if (interactable is EventManager && interactable.gameObject.GetComponentOrParentComponent<Character>() != null) {
                foundInteractable = interactable;
                break;
            }
        }

        if (foundInteractable == null) {
            foundInteractable = objectsFound.FirstOrDefault();
        }

        return foundInteractable;
    }

    // Denies the player's ability to move
    public void DenyMovement(bool refreshControls = true) {
        PlayerInputHandler.DiscardPlayerInput = true;

        // States can opt out of being forced to Idle, such as ladder climbing, so the player stays
        // on the ladder.
        if (PlayerStateMachine.CurrentState == null || PlayerStateMachine.CurrentState.OnDenyMovementForceIdleState) {
            PlayerStateMachine.ChangeState(IdleState);
        }

        PlayerInputHandler?.UseJumpInput();

        CanMove = false;
        CanJump = false;

        EmoteLocation.SetActive(false);
        OSCManager.Instance?.RefreshControls(refreshControls);
    }

    // Finds the specified emote
    private GameObject FindEmote(string emoteName) {
        var emote = EmoteLocation.transform.Find(emoteName);

        // Only check for a clone if the name passed in doesn't match
        if (emote == null) {
            // Instantiated emotes get "(Clone)" appended to their name, so both forms are
            // searched.
            emote = EmoteLocation.transform.Find(emoteName + "(Clone)");
        }

        return emote?.gameObject;
    }

    private void FixedUpdate()
    {
        PlayerStateMachine.CurrentState.PhysicsUpdate();
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Only initialise once; an earlier state change may already have set a state.
        if (PlayerStateMachine.CurrentState == null)
        {
            PlayerStateMachine.Initialize(IdleState);

            // Set default state
            FacingDirection = FacingDirection.Right;
            Animator.SetFloat("direction", 1f);
        }

        // The armour flag picks both an animator bool and the matching animation layer.
        if (DataManager.Instance.PlayerData.HasArmor) {
            Animator.SetBool("HasArmor", true);
            ActivateLayer("WithArmor");
        } else {
            Animator.SetBool("HasArmor", false);
            ActivateLayer("WithTunic");
        } 
    }

    // Update is called once per frame
    private void Update()
    {
        // Compares against the animator bool so the layer is only switched when the flag changes.
        if (DataManager.Instance.PlayerData.HasArmor && !Animator.GetBool("HasArmor")) {
            Animator.SetBool("HasArmor", true);
            ActivateLayer("WithArmor");
        } else if (!DataManager.Instance.PlayerData.HasArmor && Animator.GetBool("HasArmor")) {
            Animator.SetBool("HasArmor", false);
            ActivateLayer("WithTunic");
        }

        isGrounded = CheckIfGrounded();
        isOnSlope = CheckIfOnSlope();
        CurrentVelocity = Body.velocity;

        // Grounded and slope flags are refreshed before the state logic so it reads this frame's
        // values.
        PlayerStateMachine.CurrentState.LogicUpdate();
    }

    // Adds an emote to the player
    public void AddEmote(Interactable interactable)
    {
        if (interactable.EmoteDisplay != null)
        {
            // Make sure the emote doesn't already exist on the player
            if (FindEmote(interactable.EmoteDisplay.name) == null)
            {
                // Clear previous emotes
                RemoveEmotes();

                // Spawn the emote over the player
                var emote = Instantiate(interactable.EmoteDisplay, EmoteLocation.transform.position, Quaternion.identity);
                // Parenting makes the emote follow the player and lets RemoveEmotes find it.
                emote.transform.SetParent(EmoteLocation.transform);
            }
        }
    }

    // Removes all emotes from the player
    public void RemoveEmotes()
    {
        if (EmoteLocation.transform.childCount > 0)
        {
            foreach(Transform child in EmoteLocation.transform)
            {
                // Destroy is deferred to the end of the frame, so destroying while iterating the
                // children is allowed.
                Destroy(child.gameObject);
            }
        }
    }

    // Determines if the player is grounded (Based on ground definition layer)
    public bool CheckIfGrounded() {
        return feetCollider.IsTouchingLayers(GroundDefinition);
    }
    
    // Checks if the player is on a slope
    public bool CheckIfOnSlope() {
        var isOnSlope = false;

        RaycastHit2D hit = Physics2D.Raycast(feetCollider.transform.position, Vector2.down, SlopeCheckDistance, GroundDefinition);
        
        // If there is a hit, the target is touching the ground
        if (hit) {
            // Store the perpendicular of the hit normal if it's not flat (only register if slope)
            if (hit.normal.normalized != Vector2.up) {
                isOnSlope = true;
                isGrounded = true;
                // Direction along the slope surface, so ground speed follows the incline instead
                // of pushing into it.
                slopeNormalPerp = -Vector2.Perpendicular(hit.normal).normalized;
            }
        }

        return isOnSlope;
    }

    // Applies full friction
    public void ApplyFullFriction() {
        Body.sharedMaterial = fullFriction;
    }

    // Applies no friction
    public void ApplyNoFriction() {
        Body.sharedMaterial = noFriction;
    }

    // Triggers a state's finish animation method
    private void AnimationFinishTrigger() {
        PlayerStateMachine.CurrentState.AnimationFinishTrigger();
    }
    
    // Triggers a state's animation method
    private void AnimationTrigger() {
        PlayerStateMachine.CurrentState.AnimationTrigger();
    }

    // Sets the x velocity of the player
    public void SetVelocityX(float velocity) {
        // On flat ground the Y velocity is zeroed; while jumping or airborne it is kept so gravity
        // and jumps are not cancelled.
        if (isGrounded && !isOnSlope && PlayerStateMachine.CurrentState != JumpState && PlayerStateMachine.CurrentState != InAirState) {
            movementWorkspace.Set(velocity, 0);
        }
        else if (isGrounded && isOnSlope && PlayerStateMachine.CurrentState != JumpState && PlayerStateMachine.CurrentState != InAirState) {
            // On a slope the speed is spread along the slope direction, e.g. velocity 5 on a 45
            // degree slope gives about (3.5, -3.5) going down.
            movementWorkspace.Set(velocity * slopeNormalPerp.x, velocity * slopeNormalPerp.y);
        }
        else {
            movementWorkspace.Set(velocity, CurrentVelocity.y);
        }

        Body.velocity = movementWorkspace;
        CurrentVelocity = movementWorkspace;
    }

    // Sets the y velocity of the player
    public void SetVelocityY(float velocity) {
        movementWorkspace.Set(CurrentVelocity.x, velocity);
        Body.velocity = movementWorkspace;
        CurrentVelocity = movementWorkspace;
    }
}
