using System;
using UnityEngine;

/// <summary>
/// Villager movement: fixed animation, random wandering, wandering inside a box, or walking towards
/// the player inside a box.
/// </summary>
public class NPC : Character {
    [SerializeField]
    public float MovementLength = 1;

    [SerializeField]
    public float MovementFrequency = 1;

    [SerializeField]
    public BoxCollider2D MovementArea;

    // Collider used with the boundary area attached to the NPC, used just for the sake of length calculations
    private CapsuleCollider2D colliderBox;

    [SerializeField]
    public NPCMovementType MovementType;

    public bool ExecutingMoveEvent;

    public string CustomAnimationLayer = "";

    public bool CanMove;

    private float CurrentMovementTime;

    private float LastMovementTime;

    private Vector3 startingPosition;

    private bool IsMoving;

    private bool playerInInteractionRange;

    private Player player => Player.Instance;

    private void Awake() {
        Animator = GetComponent<Animator>();
        Body = GetComponent<Rigidbody2D>();
        colliderBox = GetComponent<CapsuleCollider2D>();
        startingPosition = gameObject.transform.position;
    }

    private void ChangeDirection() {
        var loops = 0;
        var hasValidDirection = false;
        // Pick a random number between 0 and 1 to determine which way to move first
        var random = UnityEngine.Random.Range(0, 2);
        // Only Boundary movement counts attempts; the other types accept the first random pick.
        while (!hasValidDirection) {
            switch (random) {
                // Move left
                case 0:
                    CurrentVelocity = Vector2.left * Speed;
                    break;

                // Move right
                case 1:
                    CurrentVelocity = Vector2.right * Speed;
                    break;
            }

            // Check if the object is within the boundary
            if (MovementType == NPCMovementType.Boundary) {
                // Predicted end point of one movement burst, e.g. Speed 2 and MovementLength 1
                // gives a target 2 units left or right.
                var targetPosition = gameObject.transform.position + (CurrentVelocity.normalized * Speed * MovementLength);

                // The capsule offset is added so the check uses the collider's position rather
                // than the transform pivot.
                if (MovementArea.OverlapPoint(targetPosition + (Vector3)colliderBox.offset)) {
                    hasValidDirection = true;
                }
                loops++;
                // The next attempt tries the other side.
                random = 1 - random;
            }
            // Doesn't need to be set in a boundary, so just ignore it
            else {
                hasValidDirection = true;
            }

            // Couldn't Set a valid direction within 10 loops, so the NPC likely isn't in the boundaries
            if (loops == 10) {
                // The attempts take turns on each side, so ten failed ones mean neither side fits
                // inside the area.
                throw new Exception("NPC:" + gameObject.name + ", couldn't find a spot to move. Please check speed, movement length, boundary");
            }
        }
    }

    private bool CheckIfCloseToPlayer() {
        bool closeToPlayer = false;
        // Check if close to player
        var distance = player.transform.position - transform.position;
        // Close means within 1 unit on both axes, a square rather than a circle.
        if (distance.x < 1 && distance.x > -1 && distance.y < 1 && distance.y > -1) {
            closeToPlayer = true;
        }

        return closeToPlayer;
    }

    private void FixedUpdate() {
        // Only do movement for moving types
        if (MovementType != NPCMovementType.FixedAnimate) {
            // Move the NPC
            movementWorkspace.Set(CurrentVelocity.x, 0);
            // Only X is driven here, and the Y velocity is set to 0 rather than kept from gravity.
            Body.velocity = movementWorkspace;
        }
    }

    private bool IsPlayerInApproachRange() {
        return MovementArea.OverlapPoint(player.transform.position);
    }

    private void MoveNPC(Vector3 targetPosition) {
        // LastMovementTime counts the wait before a burst; CurrentMovementTime counts the burst
        // itself.
        LastMovementTime += Time.deltaTime;

        if (CurrentMovementTime >= MovementLength) {
            // Stop moving and reset timers
            StopNPCMovement();
            LastMovementTime = 0;
            CurrentMovementTime = 0;
        }
        else if (LastMovementTime >= MovementFrequency) {
            if (!IsMoving) {
                // Activate the walking animation
                ActivateLayer(string.IsNullOrEmpty(CustomAnimationLayer) ? "Walking" : CustomAnimationLayer);

                // Move towards the player's position
                CurrentVelocity = (targetPosition - transform.position).normalized * Speed;
                // Move the NPC
                gameObject.transform.position = Vector2.MoveTowards(gameObject.transform.position, targetPosition, Speed * Time.deltaTime);

                IsMoving = true;
            }

            CurrentMovementTime += Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        // Don't attack if the NPC is being controlled by an event
        if (collision.CompareTag("Player") && !ExecutingMoveEvent) {
            CanMove = false;
            playerInInteractionRange = true;
            StopNPCMovement();
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        // Don't attack if the NPC is being controlled by an event
        if (collision.CompareTag("Player") && !ExecutingMoveEvent) {
            CanMove = true;
            playerInInteractionRange = false;
        }
    }

    private void PerformMovement() {
        if (MovementType == NPCMovementType.FixedAnimate) {
            // Disable movement, and enable animation
            CanMove = false;
            Animator.enabled = true;
            ActivateLayer(string.IsNullOrEmpty(CustomAnimationLayer) ? "Idle" : CustomAnimationLayer);
        }
        else if (MovementType == NPCMovementType.Approach) {
            Animator.enabled = true;
            // Make sure this NC class has a box boundary assigned to it
            if (MovementArea == null) {
                throw new Exception("NPC: " + gameObject.name + ", is set to approach movement but has no boundary object");
            }

            // Check if player is within boundary, if so move towards the player
            if (IsPlayerInApproachRange()) {
                // Stop and face player if close enough
                if (CheckIfCloseToPlayer()) {
                    CanMove = false;
                    StopNPCMovement();
                }
                else {
                    CanMove = true;
                    MoveNPC(player.transform.position);
                }
            }
            else {
                // Outside the area the NPC heads back to where it was placed at Awake.
                ReturnToStartingPosition();
            }
        }
        else if (MovementType == NPCMovementType.Boundary) {
            Animator.enabled = true;
            CanMove = true;

            // Make sure this NC class has a box boundary assigned to it
            if (MovementArea == null) {
                throw new Exception("NPC: " + gameObject.name + ", is set to boundary movement but has no boundary object");
            }

            PerformRandomMovement();
        }
        else if (MovementType == NPCMovementType.Random) {
            Animator.enabled = true;
            CanMove = true;

            PerformRandomMovement();
        }
    }

    private void PerformRandomMovement() {
        LastMovementTime += Time.deltaTime;

        if (CurrentMovementTime >= MovementLength) {
            // Stop moving and reset timers
            StopNPCMovement();

            LastMovementTime = 0;
            CurrentMovementTime = 0;
        }
        else if (LastMovementTime >= MovementFrequency) {
            // Activate the walking animation
            ActivateLayer(string.IsNullOrEmpty(CustomAnimationLayer) ? "Walking" : CustomAnimationLayer);

            // Change the direction randomly from 0 to 1
            if (!IsMoving) {
                ChangeDirection();
                IsMoving = true;
            }

            CurrentMovementTime += Time.deltaTime;
        }
    }

    private void ReturnToStartingPosition() {
        if (CanMove) {
            // Check if close to the starting position
            var currentDistance = gameObject.transform.position - startingPosition;
            // Within 0.5 units on both axes it snaps exactly onto the start point and stops.
            if (currentDistance.x < 0.5 && currentDistance.x > -0.5 && currentDistance.y < 0.5 && currentDistance.y > -0.5) {
                gameObject.transform.position = startingPosition;
                StopNPCMovement();
            }
            else {
                MoveNPC(startingPosition);
            }
        }
    }

    private void Start() {
        if (MovementType == NPCMovementType.FixedAnimate) {
            CanMove = false;
            // Fixed animators start with the animator off; PerformMovement is not run for this
            // type from Update.
            Animator.enabled = false;
        }
    }

    private void StopNPCMovement() {
        // Activate the idle animation
        ActivateLayer(string.IsNullOrEmpty(CustomAnimationLayer) ? "Idle" : CustomAnimationLayer);

        IsMoving = false;
        Body.velocity = Vector2.zero;
        CurrentVelocity = Vector2.zero;
    }

    private void Update() {
        if (!playerInInteractionRange && !ExecutingMoveEvent && MovementType != NPCMovementType.FixedAnimate) {
            PerformMovement();
        }

        if (!ExecutingEvents) {
            // The cast truncates, so speeds between -1 and 1 give 0 and do not flip.
            CheckIfShouldFlip((int)CurrentVelocity.x);
        }
    }
}
