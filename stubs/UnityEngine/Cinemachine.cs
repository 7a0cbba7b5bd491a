// A stand-in for the Unity engine's Cinemachine package: a virtual camera that moves the main
// camera onto its Follow target each frame after LateUpdate, kept inside its confiner's bounding
// shape and shaken by its perlin gains, then hands the state to its extensions and raises
// CinemachineCore.CameraUpdatedEvent. Plain and deterministic.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    /// <summary>Marks an extension whose play-mode changes the editor would keep; nothing here.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute { }

    /// <summary>A camera's position as the pipeline builds it.</summary>
    public struct CameraState
    {
        public Vector3 RawPosition;
        public Vector3 PositionCorrection;

        public Vector3 FinalPosition => RawPosition + PositionCorrection;
    }

    public static class CinemachineCore
    {
        public enum Stage { Body }

        /// <summary>Raised each frame after the virtual camera has placed the main camera.</summary>
        public static CinemachineBrain.BrainEvent CameraUpdatedEvent = new CinemachineBrain.BrainEvent();

        internal static void ResetState()
        {
            CameraUpdatedEvent = new CinemachineBrain.BrainEvent();
        }

        /// <summary>
        /// The engine's step after LateUpdate: the live virtual camera (enabled and active in the
        /// hierarchy; the first found) places Camera.main, then
        /// CameraUpdatedEvent is raised with the main camera's brain (null when it has none).
        /// </summary>
        internal static void UpdateVirtualCameras()
        {
            var camera = Camera.main;
            if (camera == null) return;

            var live = UnityEngine.Object.FindObjectsOfType<CinemachineVirtualCameraBase>().FirstOrDefault(vcam => vcam.enabled);

            if (live != null) live.UpdateCamera(camera, Time.deltaTime);

            var brain = camera.GetComponent<CinemachineBrain>();
            try
            {
                CameraUpdatedEvent?.Invoke(brain);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        [Serializable]
        public class BrainEvent : UnityEngine.Events.UnityEvent<CinemachineBrain> { }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        [SerializeField]
        private Transform m_Follow;

        // Where the camera rests without a Follow target, before shake and corrections.
        private Vector3? restPosition;
        private Vector3 lastOutput;

        public Transform Follow
        {
            get => m_Follow;
            set => m_Follow = value;
        }

        /// <summary>
        /// Places the camera: on the Follow target's x and y (the camera keeps its z) and inside
        /// the confiner's bounding shape; without a target it stays where it is. Then the perlin
        /// shake, then each extension's Body stage, whose PositionCorrection is applied.
        /// </summary>
        internal void UpdateCamera(Camera camera, float deltaTime)
        {
            var current = camera.transform.position;
            Vector3 basePosition;
            var follow = Follow;
            if (follow != null)
            {
                var target = follow.position;
                basePosition = new Vector3(target.x, target.y, current.z);
                var confiner = GetComponent<CinemachineConfiner>();
                if (confiner != null && confiner.enabled) basePosition = confiner.Confine(basePosition, camera);
            }
            else
            {
                // Someone else moved the camera since the last frame: that is its new rest.
                basePosition = restPosition.HasValue && current == lastOutput ? restPosition.Value : current;
            }
            restPosition = basePosition;

            var state = new CameraState { RawPosition = basePosition };

            var perlin = GetComponent<CinemachineBasicMultiChannelPerlin>();
            if (perlin != null && perlin.enabled) state.PositionCorrection += perlin.Offset(Time.time);

            foreach (var extension in GetComponents<CinemachineExtension>())
            {
                if (!extension.enabled) continue;
                try
                {
                    extension.InvokePostPipelineStageCallback(this, CinemachineCore.Stage.Body, ref state, deltaTime);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }

            lastOutput = state.FinalPosition;
            camera.transform.position = lastOutput;
        }

        /// <summary>The pipeline component of that type: a component on the virtual camera's object.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase { }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    /// <summary>
    /// The shake: a deterministic wobble of m_AmplitudeGain world units at a rate set by
    /// m_FrequencyGain; no shake when either is 0.
    /// </summary>
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
        public float m_FrequencyGain;

        // Units of offset per unit of amplitude gain, and radians per second per unit of frequency gain.
        public const float AmplitudeScale = 0.1f;
        public const float FrequencyScale = 20f;

        internal Vector3 Offset(float time)
        {
            if (m_AmplitudeGain == 0f || m_FrequencyGain == 0f) return Vector3.zero;
            var phase = time * m_FrequencyGain * FrequencyScale;
            var amplitude = m_AmplitudeGain * AmplitudeScale;
            return new Vector3(amplitude * Mathf.Sin(phase), amplitude * Mathf.Sin(phase * 1.3f + 1f), 0f);
        }
    }

    /// <summary>Sits on the virtual camera's object; called for each pipeline stage it takes part in.</summary>
    public abstract class CinemachineExtension : MonoBehaviour
    {
        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam,
            CinemachineCore.Stage stage, ref CameraState state, float deltaTime);

        internal void InvokePostPipelineStageCallback(CinemachineVirtualCameraBase vcam,
            CinemachineCore.Stage stage, ref CameraState state, float deltaTime) =>
            PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
    }

    /// <summary>
    /// Keeps the camera inside the bounds of m_BoundingShape2D; with m_ConfineScreenEdges the
    /// camera's whole view (orthographicSize * aspect by orthographicSize each side) stays inside,
    /// centred on an axis where the shape is smaller than the view.
    /// </summary>
    public class CinemachineConfiner : MonoBehaviour
    {
        public PolygonCollider2D m_BoundingShape2D;
        public bool m_ConfineScreenEdges = true;

        internal Vector3 Confine(Vector3 position, Camera camera)
        {
            if (m_BoundingShape2D == null) return position;
            var bounds = m_BoundingShape2D.bounds;
            var halfHeight = m_ConfineScreenEdges ? camera.orthographicSize : 0f;
            var halfWidth = m_ConfineScreenEdges ? camera.orthographicSize * camera.aspect : 0f;
            return new Vector3(
                ConfineAxis(position.x, bounds.min.x, bounds.max.x, halfWidth),
                ConfineAxis(position.y, bounds.min.y, bounds.max.y, halfHeight),
                position.z);
        }

        private static float ConfineAxis(float value, float min, float max, float halfView)
        {
            if (max - min <= 2f * halfView) return (min + max) * 0.5f;
            return Mathf.Clamp(value, min + halfView, max - halfView);
        }
    }
}
