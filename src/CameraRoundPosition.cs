/*
 * A Cinemachine extension that snaps the virtual camera's x and y to the pixel grid after the Body
 * stage and leaves depth unchanged.
 */
using Cinemachine;
using UnityEngine;

[ExecuteInEditMode]
[SaveDuringPlay]
[AddComponentMenu("")]
public class CameraRoundPosition : CinemachineExtension
{
    public float PixelsPerUnit = 16;

    protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam,
        CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
    {
        if (stage == CinemachineCore.Stage.Body)
        {
            Vector3 currentPosition = state.FinalPosition;
            var newPosition = new Vector3(Round(currentPosition.x), Round(currentPosition.y),
                currentPosition.z);
            // The snap offset is added as a correction instead of overwriting the position.
            state.PositionCorrection += (newPosition - currentPosition);
        }
    }

    private float Round(float x)
    {
        // With 16 pixels per unit, 1.23 becomes round(19.68) = 20, and 20/16 = 1.25.
        return Mathf.Round(x * PixelsPerUnit) / PixelsPerUnit;
    }
}
