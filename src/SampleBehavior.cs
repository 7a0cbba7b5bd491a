/*
 * Makes an interactable character cycle through bark, sit and stand on each interaction, tracked
 * by sampleLastAction. Barking only plays a sound. Sit and stand play a transition animation and
 * then, through a one-shot AnimationFinishedCallback, switch the Animator to the matching idle
 * layer and hand that animation to the AnimationTimer.
 */
using UnityEngine;

public class SampleBehavior : Interactable
{
    public override bool IsExecuting { get; set; }
    [SerializeField] private Animator animator;
    [SerializeField] private AnimationCallback animationCallback;
    [SerializeField] private AnimationTimer animationTimer;
    [SerializeField] private SampleAction sampleLastAction;
    [SerializeField] private AudioClip sampleVoice;

    public override PlayerState RequiredPlayerState => Player.Instance.IdleState;

    private void ActivateLayer(string layerName)
    {
        // The named layer gets full weight and every other layer zero; an unknown name returns -1,
        // which leaves all layers at zero.
        int index = animator.GetLayerIndex(layerName);

        if (index > -1)
            animator.SetLayerWeight(index, 1);

        for (int i = 0; i < animator.layerCount; i++)
        {
            if (i != index)
                animator.SetLayerWeight(i, 0);
        }
    }

    public override void Interact(ExecutionTrigger trigger)
    {
        if (trigger == ExecutionTrigger.Interaction)
        {
            PerformAction();
        }
    }

    private void PerformAction()
    {
        switch (sampleLastAction)
        {
            // A none or stand state both lead to a bark, so the cycle runs bark, sit, stand, bark.
            case SampleAction.none:
            case SampleAction.stand: { PerformBark(); break; }
            case SampleAction.bark: { PerformSit(); break; }
            case SampleAction.sit: { PerformStand(); break; }
        }
    }

    private void PerformBark()
    {
        SoundManager.Instance.PlaySingle(sampleVoice, false);
        sampleLastAction = SampleAction.bark;
    }

    private void PerformSit()
    {
        animationTimer.TimerEnabled = false;
        // The step is recorded only when the sit animation ends, so an interaction before then
        // chooses sit again.
        animationCallback.AnimationFinishedCallback += () =>
        {
            animator.Rebind(); // Reset animation to default/identity state because we're switching animation layers
            ActivateLayer("sitIdle");
            animationTimer.AnimationName = "sitIdle";
            animationTimer.TimerEnabled = true;
            sampleLastAction = SampleAction.sit;
            // Clearing the delegate makes the handler run once, so a later animation end does not
            // repeat the layer switch.
            animationCallback.AnimationFinishedCallback = null;
        };

        animator.Play("sit");
    }

    private void PerformStand()
    {
        animationTimer.TimerEnabled = false;
        animationCallback.AnimationFinishedCallback += () =>
        {
            animator.Rebind(); // Reset animation to default/identity state because we're switching animation layers
            ActivateLayer("idle");
            animationTimer.AnimationName = "idle";
            animationTimer.TimerEnabled = true;
            sampleLastAction = SampleAction.stand;
            animationCallback.AnimationFinishedCallback = null;
        };

        animator.Play("stand");
    }
}
