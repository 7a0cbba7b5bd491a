/*
 * Makes the parent object flee when a collider tagged Player enters this trigger. OnTriggerEnter2D
 * switches to RunningAway, and RunAway sets a retreat vector in the direction the player faces,
 * pauses the AnimationTimer and plays the flee animation. Update applies that velocity for
 * runAwayTime seconds. After that the parent is destroyed, or with returnToStart the reversed
 * vector is flown for the same time before the object stops and restarts its timer.
 */
using UnityEngine;

public class RunAwayBehavior : MonoBehaviour
{
    private AnimationTimer animationTimer;
    private Animator animator;
    private Vector2 runAwayVector = Vector2.zero;
    private Rigidbody2D body;
    private float currentRunAwayTime;
    [SerializeField] private bool isFlying;
    [SerializeField] private float runAwayTime = 5f;
    [SerializeField] private bool returnToStart;
    [SerializeField] private string runAwayAnimation;
    [SerializeField] private float speed = 2f;
    private RunAwayState runAwayState;
    private SpriteRenderer spriteRenderer;
    private Vector2 startingPosition;

    void Awake()
    {
        animator = GetComponentInParent<Animator>();
        animationTimer = GetComponentInParent<AnimationTimer>();
        body = GetComponentInParent<Rigidbody2D>();
        spriteRenderer = GetComponentInParent<SpriteRenderer>();
    }

    private void ChangeFacingDirection()
    {
        var player = Player.Instance;

        if (player.FacingDirection == FacingDirection.Right)
        {
            spriteRenderer.flipX = false;
        }
        else if (player.FacingDirection == FacingDirection.Left)
        {
            spriteRenderer.flipX = true;
        }
    }

    private Vector2 DetermineRunAwayVector()
    {
        var player = Player.Instance;
        var retreatVector = Vector2.zero;

        if (player.FacingDirection == FacingDirection.Right)
        {
            // The retreat goes the way the player faces, with x between 0.2 and 1 in size; flying
            // objects also climb by 0.5 to 1, while walkers keep y at 0. If the player faces
            // neither way, the zero vector is returned and the object stays put.
            retreatVector = new Vector2(Random.Range(0.2f, 1), isFlying ? Random.Range(0.5f, 1f) : 0f);
        }
        else if (player.FacingDirection == FacingDirection.Left)
        {
            retreatVector = new Vector2(Random.Range(-0.2f, -1), isFlying ? Random.Range(0.5f, 1f) : 0f);
        }

        return retreatVector;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // A touch while already RunningAway is ignored; one during Returning starts a fresh
            // flee, and RunAway resets the elapsed time.
            if (runAwayState == RunAwayState.NotRunningAway || runAwayState == RunAwayState.Returning)
            {
                runAwayState = RunAwayState.RunningAway;
                RunAway();
            }
        }
    }

    private void RunAway()
    {
        ChangeFacingDirection();
        if (animationTimer != null)
            animationTimer.TimerEnabled = false;
        animator.Play(runAwayAnimation);
        runAwayVector = DetermineRunAwayVector();
        currentRunAwayTime = 0;
    }

    void Start()
    {
        startingPosition = gameObject.transform.parent.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        var velocity = runAwayVector * speed;

        if (runAwayState == RunAwayState.RunningAway || runAwayState == RunAwayState.Returning)
        {
            // Velocity is reapplied every frame until runAwayTime passes; the early return keeps
            // the transitions below from running mid-phase.
            if (currentRunAwayTime < runAwayTime)
            {
                currentRunAwayTime += Time.deltaTime;
                body.velocity = velocity;
                return;
            }
        }

        if (runAwayState == RunAwayState.RunningAway && currentRunAwayTime >= runAwayTime && returnToStart)
        {
            currentRunAwayTime = 0f;
            runAwayState = RunAwayState.Returning;
            runAwayVector *= -1f;
            // Faces the sprite along the reversed travel direction for the trip back.
            spriteRenderer.flipX = runAwayVector.x < 0f;
        }
        else if (runAwayState == RunAwayState.RunningAway && currentRunAwayTime >= runAwayTime && !returnToStart)
        {
            runAwayVector = Vector2.zero;
            // Removes the whole parent object, which also ends this behaviour.
            Destroy(gameObject.transform.parent.gameObject);
        }
        else if (runAwayState == RunAwayState.Returning && currentRunAwayTime >= runAwayTime)
        {
            // Back at rest, the object can be triggered to flee again.
            runAwayState = RunAwayState.NotRunningAway;
            runAwayVector = Vector2.zero;
            body.velocity = Vector2.zero;
            spriteRenderer.flipX = Random.Range(0f, 1f) > 0.5f;
            if (animationTimer != null)
                animationTimer.Restart();
        }
    }
}
