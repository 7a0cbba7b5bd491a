// A stand-in for the Unity engine: the Animator. The host gives each Animator a controller holding
// clips by name (length, loop flag, events that call a method by name at a time), parameter
// definitions and layer names. Clips advance each frame after Update and send their events to the
// object's scripts, as the engine does. No poses are animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only Float and Bool exist in this stub, unlike Unity, which also has Int and Trigger
    /// parameter types.
    /// </summary>
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Bool = 4,
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public bool defaultBool { get; set; }

        public AnimatorControllerParameter(string name, AnimatorControllerParameterType type)
        {
            this.name = name;
            this.type = type;
        }
    }

    /// <summary>An event on a clip: a method called by name (with an optional string) at a time.</summary>
    public class AnimationClipEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }

        public AnimationClipEvent(float time, string functionName, string stringParameter = null)
        {
            this.time = time;
            this.functionName = functionName;
            this.stringParameter = stringParameter;
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public bool isLooping { get; set; }
        public List<AnimationClipEvent> events = new List<AnimationClipEvent>();

        public AnimationClip(string name, float length, bool loop = false)
        {
            this.name = name;
            this.length = length;
            isLooping = loop;
        }

        /// <summary>Adds an event and returns the clip, for chaining.</summary>
        public AnimationClip AddEvent(float time, string functionName, string stringParameter = null)
        {
            events.Add(new AnimationClipEvent(time, functionName, stringParameter));
            return this;
        }
    }

    /// <summary>The host's controller: clips by name, parameters, layers and the default state.</summary>
    public class RuntimeAnimatorController : Object
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        public List<string> layers = new List<string> { "Base Layer" };

        /// <summary>The state an Animator starts in and Rebind returns to; the first clip when null.</summary>
        public string defaultState;

        public RuntimeAnimatorController(string name) { this.name = name; }

        public AnimationClip FindClip(string clipName) => clips.FirstOrDefault(c => c.name == clipName);

        public RuntimeAnimatorController AddClip(string clipName, float length, bool loop = false, params (float time, string function)[] events)
        {
            var clip = new AnimationClip(clipName, length, loop);
            foreach (var (time, function) in events) clip.AddEvent(time, function);
            clips.Add(clip);
            return this;
        }

        public RuntimeAnimatorController AddParameter(string parameterName, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            parameters.Add(new AnimatorControllerParameter(parameterName, type)
            {
                defaultFloat = defaultValue,
                defaultBool = defaultValue != 0f,
            });
            return this;
        }

        public RuntimeAnimatorController AddLayer(string layerName)
        {
            layers.Add(layerName);
            return this;
        }

        internal AnimationClip DefaultClip => (defaultState != null ? FindClip(defaultState) : null) ?? clips.FirstOrDefault();
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController controller;

        /// <summary>The host gives it; setting it starts over from the default state.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                initialized = false;
            }
        }

        public float speed = 1f;

        [NonSerialized] private bool initialized;
        [NonSerialized] private AnimationClip current;
        [NonSerialized] private float clipTime;
        [NonSerialized] private bool fresh;
        [NonSerialized] private bool playing;
        [NonSerialized] private int generation;
        [NonSerialized] private Dictionary<string, float> floats;
        [NonSerialized] private Dictionary<string, bool> bools;
        [NonSerialized] private float[] layerWeights;

        /// <summary>Host info: the name of the clip playing (or held at its end), else null.</summary>
        public string CurrentClip { get { EnsureInitialized(); return current?.name; } }

        public AnimatorControllerParameter[] parameters =>
            runtimeAnimatorController == null ? Array.Empty<AnimatorControllerParameter>() : runtimeAnimatorController.parameters.ToArray();

        public int layerCount => runtimeAnimatorController == null ? 0 : runtimeAnimatorController.layers.Count;

        public int GetLayerIndex(string layerName) => runtimeAnimatorController == null ? -1 : runtimeAnimatorController.layers.IndexOf(layerName);

        public void SetLayerWeight(int layerIndex, float weight)
        {
            EnsureInitialized();
            if (layerIndex >= 0 && layerIndex < layerWeights.Length) layerWeights[layerIndex] = weight;
        }

        public float GetLayerWeight(int layerIndex)
        {
            EnsureInitialized();
            return layerIndex >= 0 && layerIndex < layerWeights.Length ? layerWeights[layerIndex] : 0f;
        }

        public void Play(string stateName)
        {
            EnsureInitialized();
            var clip = runtimeAnimatorController?.FindClip(stateName);
            if (clip == null)
            {
                Debug.LogWarning($"Animator.GotoState: State could not be found: {stateName}");
                return;
            }
            StartClip(clip);
        }

        /// <summary>
        /// Setting a bool to true here also starts the clip that has the same name as the
        /// parameter. It does not restart a clip that is already current while the bool was already
        /// true. In Unity, setting a bool only stores the value, and any change of state comes from
        /// the controller's transitions.
        /// </summary>
        public void SetBool(string parameterName, bool value)
        {
            EnsureInitialized();
            bools.TryGetValue(parameterName, out var previous);
            bools[parameterName] = value;
            if (!value) return;
            var clip = runtimeAnimatorController?.FindClip(parameterName);
            if (clip != null && (!previous || !ReferenceEquals(current, clip))) StartClip(clip);
        }

        public bool GetBool(string parameterName)
        {
            EnsureInitialized();
            return bools.TryGetValue(parameterName, out var value) && value;
        }

        /// <summary>
        /// A name the controller does not define is simply stored here, and GetFloat returns it
        /// later. Unity instead logs a warning that the parameter does not exist and leaves the
        /// value unset.
        /// </summary>
        public void SetFloat(string parameterName, float value)
        {
            EnsureInitialized();
            floats[parameterName] = value;
        }

        public float GetFloat(string parameterName)
        {
            EnsureInitialized();
            return floats.TryGetValue(parameterName, out var value) ? value : 0f;
        }

        /// <summary>Parameters back to their defaults and the default state from its start.</summary>
        public void Rebind()
        {
            initialized = false;
            EnsureInitialized();
        }

        private void EnsureInitialized()
        {
            if (initialized) return;
            initialized = true;
            floats = new Dictionary<string, float>();
            bools = new Dictionary<string, bool>();
            var source = controller;
            layerWeights = new float[source?.layers.Count ?? 0];
            if (layerWeights.Length > 0) layerWeights[0] = 1f;
            current = null;
            playing = false;
            if (source == null) return;
            foreach (var parameter in source.parameters)
            {
                if (parameter.type == AnimatorControllerParameterType.Bool) bools[parameter.name] = parameter.defaultBool;
                else floats[parameter.name] = parameter.defaultFloat;
            }
            var start = source.DefaultClip;
            if (start != null) StartClip(start);
        }

        private void StartClip(AnimationClip clip)
        {
            current = clip;
            clipTime = 0f;
            fresh = true;
            playing = true;
            generation++;
        }

        /// <summary>Advances the clip by delta seconds and sends the events it passes.</summary>
        internal void Advance(float delta)
        {
            EnsureInitialized();
            if (current == null || !playing || delta <= 0f) return;
            var clip = current;
            var myGeneration = generation;
            var length = Math.Max(clip.length, 0f);
            var from = clipTime;
            var includeFrom = fresh;
            fresh = false;
            var to = from + delta;

            while (true)
            {
                var end = Math.Min(to, length);
                var reachedEnd = to >= length;
                if (!FireEvents(clip, from, end, includeFrom, myGeneration)) return;
                if (!reachedEnd)
                {
                    clipTime = to;
                    return;
                }
                if (!clip.isLooping || length <= 0f)
                {
                    clipTime = length;
                    playing = false;
                    return;
                }
                to -= length;
                from = 0f;
                includeFrom = true;
                clipTime = 0f;
            }
        }

        /// <summary>Sends the events in (from, to] ([from, to] on a fresh start); false when a handler changed the clip.</summary>
        private bool FireEvents(AnimationClip clip, float from, float to, bool includeFrom, int myGeneration)
        {
            foreach (var animationEvent in clip.events.OrderBy(e => e.time).ToArray())
            {
                var time = Math.Min(animationEvent.time, clip.length);
                var after = includeFrom ? time >= from : time > from;
                var before = time <= to;
                if (!after || !before) continue;
                if (gameObject == null || destroyed) return false;
                gameObject.SendMessage(animationEvent.functionName, animationEvent.stringParameter);
                if (generation != myGeneration || !ReferenceEquals(current, clip) || destroyed) return false;
            }
            return true;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void JoinLoop()
        {
            Engine.AfterUpdate += AdvanceAll;
        }

        private static void AdvanceAll()
        {
            foreach (var animator in Object.FindObjectsOfType<Animator>())
            {
                if (!animator.isActiveAndEnabled || animator.speed == 0f) continue;
                animator.Advance(Time.deltaTime * animator.speed);
            }
        }
    }
}
