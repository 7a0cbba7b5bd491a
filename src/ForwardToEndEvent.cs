using System;

/// <summary>
/// When this event is processed the user will forward to the end demo scene.
/// </summary>
[Serializable]
public class ForwardToEndEvent : BaseEvent{

    public override string EventType => "Foward To End";
    
    public override void ProcessEvent() {
        SoundManager.Instance.StopMusic(false);
        var transitionManager = FindObjectOfType<TransitionManager>();
        // Cleared so the load does not apply a pending map change's settings.
        transitionManager.CurrentChangeMapEvent = null;
        // Loads the scene directly with a fade, after the music has been stopped.
        transitionManager.LoadLevel("EndDemoScene", ScreenTransitionType.Fade);
    }
}
