/*
 * Plays one Animator state after a delay. It then waits for StopAnimator or Restart to mark that
 * play finished before it can play again. While TimerEnabled is set, Update adds frame time and,
 * once the count reaches delayTime, enables the animator and plays AnimationName. Restart,
 * StopAnimator and Start each pick a new delay when random delays are on.
 */
using UnityEngine;

public class AnimationTimer : MonoBehaviour
{
    [SerializeField]
    public string AnimationName;
    private bool animationFinished = true;
    private Animator animator;
    public bool TimerEnabled { get; set; } = true;
    private float currentDelayTime;
    [SerializeField]
    private float delayTime;
    [SerializeField]
    private bool randomDelayTime;
    [SerializeField]
    private float randomDelayMax;
    [SerializeField]
    private float randomDelayMin;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void CalculateDelayTime()
    {
        if (randomDelayTime)
        {
            //use random delay times
            if (randomDelayMin >= 0f && randomDelayMax > randomDelayMin)
            {
                delayTime = Random.Range(randomDelayMin, randomDelayMax);
            }
            else
            {
                // This is the fallback when the configured range is unusable. For example, min 2
                // and max 1 gives a delay between 0.3 and 3 seconds.
                delayTime = Random.Range(.3f, 3f);
            }
        }
    }

    public void Restart()
    {
        TimerEnabled = true;
        currentDelayTime = 0f;
        animationFinished = true;
        CalculateDelayTime();
    }

    private void Start()
    {
        animator.enabled = false; //by default, the animator is disabled because it's called manually
        currentDelayTime = 0f;
        CalculateDelayTime();
    }

    public void StopAnimator()
    {
        animator.enabled = false;
        animationFinished = true;
        CalculateDelayTime();
    }

    private void Update()
    {
        if (TimerEnabled)
        {
            //count up to the delay
            currentDelayTime += Time.deltaTime;

            // The count keeps growing while a play is locked. After StopAnimator, the next play
            // can therefore start on the next frame if the time since the last play already
            // exceeds the delay.
            if (currentDelayTime >= delayTime && animationFinished)
            {
                currentDelayTime = 0f;
                animationFinished = false; //lock the animation to finish
                animator.enabled = true; //actually start the animation
                animator.Play(AnimationName); //play the chosen or random animation
            }
        }
        else
        {
            // With the timer off, the animator runs freely instead of waiting for a delay.
            if (animator.enabled == false)
            {
                animator.enabled = true;
            }
        }
    }
}
