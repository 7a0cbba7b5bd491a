/*
 * Moves the parent object's Rigidbody2D in random drifts through a small state machine run from
 * Update. FloatAround picks a direction, pauses the AnimationTimer and plays the floating
 * animation. Update then applies that velocity for floatAroundTime seconds. After that the object
 * either picks a new direction at once or, with returnToStart, flies the reversed vector for the
 * same time. It then stops, restarts its timer and waits as Stationary until a random roll starts
 * it again.
 */
using UnityEngine;

public class FloatAroundBehavior : MonoBehaviour
{
    private AnimationTimer animationTimer;
    private Animator animator;
    private Vector2 floatAroundVector = Vector2.zero;
    private Rigidbody2D body;
    private float currentFloatAroundTime;
    [SerializeField] private float floatAroundTime = 5f;
    [SerializeField] private bool returnToStart;
    [SerializeField] private string floatingAnimation;
    [SerializeField] private float speed = 2f;
    private FloatingAroundState floatingState;
    private SpriteRenderer spriteRenderer;
    private Vector2 startingPosition;

    void Awake()
    {
        // Components are looked up on this object or its ancestors, so the behaviour can sit on a
        // child of the moving object.
        animator = GetComponentInParent<Animator>();
        animationTimer = GetComponentInParent<AnimationTimer>();
        body = GetComponentInParent<Rigidbody2D>();
        spriteRenderer = GetComponentInParent<SpriteRenderer>();
    }

    private void ChangeFacingDirection()
    {
        var player = Player.Instance;

        // Faces the sprite the way the player faces; any other direction value leaves the flip
        // unchanged.
        if (player.FacingDirection == FacingDirection.Right)
        {
            spriteRenderer.flipX = false;
        }
        else if (player.FacingDirection == FacingDirection.Left)
        {
            spriteRenderer.flipX = true;
        }
    }

    private Vector2 DetermineFloatAroundVector()
    {
        var floatAroundVector = Vector2.zero;

        // Each axis is drawn from -0.5 to 0.5, so the vector is not normalized and can be near
        // zero, giving an almost still drift.
        floatAroundVector = new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));

        return floatAroundVector;
    }

    private void FloatAround()
    {
        ChangeFacingDirection();
        if (animationTimer != null)
            animationTimer.TimerEnabled = false;
        animator.Play(floatingAnimation);
        floatAroundVector = DetermineFloatAroundVector();
        currentFloatAroundTime = 0;

        floatingState = FloatingAroundState.Floating;
    }

    void Start()
    {
        startingPosition = gameObject.transform.parent.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        var velocity = floatAroundVector * speed;

        if (floatingState == FloatingAroundState.Floating || floatingState == FloatingAroundState.Returning)
        {
            // While time remains, the velocity is reapplied each frame and the method returns
            // early, so the transitions below run only once the phase has lasted floatAroundTime.
            if (currentFloatAroundTime < floatAroundTime)
            {
                currentFloatAroundTime += Time.deltaTime;
                body.velocity = velocity;
                return;
            }
        }

        if (floatingState == FloatingAroundState.Floating && currentFloatAroundTime >= floatAroundTime && returnToStart)
        {
            currentFloatAroundTime = 0f;
            floatingState = FloatingAroundState.Returning;
            // Reversing the same vector for the same duration retraces the outward path: (0.3,
            // -0.2) times speed 2 moves at (0.6, -0.4) out and (-0.6, 0.4) back.
            floatAroundVector *= -1f;
            spriteRenderer.flipX = floatAroundVector.x < 0f;
        }
        else if (floatingState == FloatingAroundState.Floating && currentFloatAroundTime >= floatAroundTime && !returnToStart)
        {
            FloatAround();
        }
        else if (floatingState == FloatingAroundState.Returning && currentFloatAroundTime >= floatAroundTime)
        {
            floatingState = FloatingAroundState.Stationary;
            floatAroundVector = Vector2.zero;
            body.velocity = Vector2.zero;
            spriteRenderer.flipX = Random.Range(0f, 1f) > 0.5f;
            if (animationTimer != null)
                animationTimer.Restart();
        }

        else if (floatingState == FloatingAroundState.Stationary && Random.Range(0, 5) > 3)
        {
            FloatAround();
        }
    }
}
