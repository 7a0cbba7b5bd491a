/// <summary>
/// Lists the animation operations that an event can ask for.
/// </summary>
public enum AnimationAction
{
    Play,
    Stop,
    ChangeAnimationLayer,
    SetAnimationBool
}
