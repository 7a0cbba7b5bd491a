/*
 * Event that drives an Animator on a scene object found by path. It can play a named state, rebind
 * the animator, set an NPC's custom layer name or set a bool parameter. With WaitForFinish set,
 * ProcessEvent hooks AnimationCompleted onto the object's AnimationCallback and completion waits
 * for that callback; otherwise the event completes at once. While the event runs, an attached
 * Character is marked as executing events, and AnimationCompleted clears that flag before raising
 * completion.
 */
using System.Linq;
using System;
using UnityEngine;

/// <summary>
/// When this event is processed the animation source is animated
/// </summary>
[Serializable]
public class AnimationEvent : BaseEvent{

    [SerializeField] public AnimationAction AnimationAction;

    [SerializeField] public string AnimationName;

    [SerializeField] public string ObjectPath;

    public bool PlayBackwards = false;

    [SerializeField] public string VariableValue;

    [SerializeField] public bool WaitForFinish;

    public override string EventType => "Animation";

    /// <summary>
    /// Called directly or from an AnimationCallback. It looks the object up again by path, clears
    /// ExecutingEvents on a Character and removes both callback hooks, so a later animation does
    /// not complete this event a second time. It then raises completion.
    /// </summary>
    public void AnimationCompleted(){
        GameObject animationObject = GameObjectExtensions.FindExt(GetAnimationObject());
        var characterComponent = animationObject.GetComponent<Character>();
        if (characterComponent != null) {
            characterComponent.ExecutingEvents = false;

            var animationCallback = animationObject.GetComponent<AnimationCallback>();
            if (animationCallback != null) {
                animationCallback.AnimationFinishedCallback -= this.AnimationCompleted;
                animationCallback.AnimationStartedCallback -= this.AnimationCompleted;
            }
        }
        CompleteEvent();
    }
    
    /// <summary>
    /// ObjectPath wins; a null or empty path falls back to EventObjectName.
    /// </summary>
    private string GetAnimationObject() {
        var animationSource = ObjectPath;
        if (string.IsNullOrEmpty(animationSource)) {
            animationSource = EventObjectName;
        }
        return animationSource;
    }
    
    public override void ProcessEvent(){
        GameObject animationObject = GameObjectExtensions.FindExt(GetAnimationObject());
        if (animationObject != null) {
            var characterComponent = animationObject.GetComponent<Character>();
            if (characterComponent != null) {
                characterComponent.ExecutingEvents = true;
            }

            Animator animatorComponent = animationObject.GetComponent<Animator>();
            if (animatorComponent != null) {
                if (this.WaitForFinish) {
                    var animationCallback = animationObject.GetComponent<AnimationCallback>();
                    // Played backwards, the animation ends at its start, so completion hooks the
                    // started callback instead of the finished one.
                    if (this.PlayBackwards) {
                        animationCallback.AnimationStartedCallback += this.AnimationCompleted;
                    }else {
                        animationCallback.AnimationFinishedCallback += this.AnimationCompleted;
                    }
                }

                switch (AnimationAction) {
                    case AnimationAction.Play:
                        // The direction float is set only when the controller declares it:
                        // PlayBackwards writes -1, otherwise 1 is written.
                        if (animatorComponent.parameters.Any(param => param.name == "direction")) {
                            if (this.PlayBackwards) {
                                animatorComponent.SetFloat("direction", -1f);
                            }else {
                                animatorComponent.SetFloat("direction", 1f);
                            }
                            
                        }
                        animatorComponent.Play(AnimationName);
                        break;
                    case AnimationAction.Stop:
                        // Rebind resets the Animator to its default state instead of pausing it.
                        animatorComponent.Rebind();
                        break;
                    case AnimationAction.ChangeAnimationLayer:
                        var npc = animationObject.GetComponent<NPC>();
                        if (npc != null) {
                            npc.CustomAnimationLayer = AnimationName;
                            break;
                        }
                        // Reached only when the object has no NPC component, because the break
                        // sits inside the check.
                        throw new Exception("Object is not of type NPC: " + animationObject.name);
                    case AnimationAction.SetAnimationBool:
                        SetAnimationBool(animatorComponent);
                        break;
                }
            }
        } else {
            throw new Exception("Could not find object to animate: " + ObjectPath);
        }

        // Without WaitForFinish the event completes in the same call, right after the animation
        // was started.
        if (this.WaitForFinish == false) {
            AnimationCompleted();
        }
    }

    private void SetAnimationBool(Animator animatorComponent) {
        // Does nothing if no parameter has that name. VariableValue must parse as true or false,
        // in any letter case, or bool.Parse throws.
        if (animatorComponent.parameters.Any(parameter => parameter.name == this.AnimationName)) {
            animatorComponent.SetBool(this.AnimationName, bool.Parse(this.VariableValue));
        }
    }
}
