/*
 * Runs one camera shake at a time on a Cinemachine virtual camera. It sets the Perlin noise
 * amplitude and frequency gains to the event's intensity, then counts the duration down in Update.
 * A new shake first completes any shake already running. When the timer runs out, the camera's
 * enabled flag from before the first shake is restored. Parallel events are completed as soon as
 * they start, so their caller goes on at once; blocking events are completed only when the shake
 * ends.
 */
using UnityEngine;
using Cinemachine;

public class CameraEffectsManager : MonoBehaviour
{
    /// <summary>
    /// Enabled state of the virtual camera captured before a shake began; written back when the
    /// shake ends.
    /// </summary>
    private bool currentCameraState;
    public CinemachineBasicMultiChannelPerlin shakeEffector;
    public CinemachineVirtualCamera gameCamera;
    private CameraShakeEvent currentShakeEvent;
    private float shakeTimer;

    private void Awake()
    {
        if (gameCamera == null)
        {
            // shakeEffector is only looked up here, when gameCamera was not assigned, so assigning
            // the camera in the inspector means assigning the noise component as well.
            gameCamera = Camera.main.GetComponentInChildren< CinemachineVirtualCamera>();
            shakeEffector = gameCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        }
    }

    public void ExecuteCameraShakeEvent(CameraShakeEvent cameraShakeEvent)
    {
        if (currentShakeEvent != null)
        {
            //complete the previous event so it cleans itself up
            currentShakeEvent.CompleteEvent();
        }
        else
        {
            // Saved only when no shake runs, so a replacing shake keeps the state from before the
            // first one.
            currentCameraState = gameCamera.enabled;
        }

        currentShakeEvent = cameraShakeEvent;
        shakeTimer = currentShakeEvent.ShakeDuration;
        BeginShake();

        // A parallel event is completed now while shakeTimer keeps running, so Update still zeroes
        // the gains after the duration but does not complete it a second time.
        if (currentShakeEvent.RunInParallel)
        {
            currentShakeEvent.CompleteEvent();
        }
    }

    private void BeginShake()
    {
        // Checks the saved state rather than the live flag, so a camera that was disabled is
        // switched on for the shake and switched back off by Update.
        if (!currentCameraState)
        {
            gameCamera.enabled = true;
        }

        shakeEffector.m_AmplitudeGain = currentShakeEvent.ShakeIntensity;
        shakeEffector.m_FrequencyGain = currentShakeEvent.ShakeIntensity;
    }

    private void Update()
    {
        // A blocking shake always ends here, even one whose duration is zero.
        if (shakeTimer > 0 || (currentShakeEvent != null && !currentShakeEvent.RunInParallel))
        {
            shakeTimer -= Time.deltaTime;

            // Example: a 0.5 second shake at 60 frames per second ends about 30 frames after it
            // started.
            if (shakeTimer <= 0)
            {
                shakeEffector.m_AmplitudeGain = 0;
                shakeEffector.m_FrequencyGain = 0;
                gameCamera.enabled = currentCameraState;

                // The field is cleared before completing, so a shake started from inside that
                // completion does not complete this event again as a replaced shake.
                var finishedShakeEvent = currentShakeEvent;
                currentShakeEvent = null;

                if (!finishedShakeEvent.RunInParallel)
                {
                    finishedShakeEvent.CompleteEvent();
                }
            }
        }
    }
}
