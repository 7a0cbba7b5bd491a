/// <summary>
/// When this event is processed, it notifies the ScreenEffectsManager in runtime to shake the screen.
/// </summary>
public class CameraShakeEvent : BaseEvent{
    public CameraShakeEventType CameraShakeEventType;
    public float ShakeDuration;
    public float ShakeIntensity = 2.0f;

    public override string EventType => "Camera - Shake";

    public override void ProcessEvent(){
        // Completion is left to CameraEffectsManager. Requires one in the scene.
        FindObjectOfType<CameraEffectsManager>().ExecuteCameraShakeEvent(this);
    }
}
