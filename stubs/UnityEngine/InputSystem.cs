// A stand-in for the Unity engine's input package: a keyboard the host presses and releases keys
// on, and InputActions bound to its keys that raise started, performed and canceled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    /// <summary>The keys the stand-in knows; binding paths name them ("&lt;Keyboard&gt;/upArrow").</summary>
    public enum Key
    {
        None = 0,
        Space,
        Enter,
        Escape,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        M, X, Z,
        F1
    }

    public enum InputActionType
    {
        Value,
        Button
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public sealed class KeyControl
    {
        internal bool down;
        internal int pressedFrame = -1;

        public bool isPressed => down;
        public bool wasPressedThisFrame => pressedFrame == Engine.FrameCount;
    }

    /// <summary>
    /// The keyboard. The host calls <see cref="Press"/> and <see cref="Release"/>; the changes are
    /// queued and applied, in order, at the start of the next frame, where every enabled action
    /// hears them before the scripts' Update.
    /// </summary>
    public sealed class Keyboard
    {
        private static readonly Keyboard instance = new Keyboard();
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();
        private readonly List<(Key key, bool down)> queue = new List<(Key, bool)>();

        private Keyboard()
        {
            foreach (Key key in Enum.GetValues(typeof(Key))) keys[key] = new KeyControl();
        }

        public static Keyboard current => instance;

        public KeyControl this[Key key] => keys[key];

        /// <summary>Host side: the key goes down at the start of the next frame.</summary>
        public void Press(Key key) => queue.Add((key, true));

        /// <summary>Host side: the key goes up at the start of the next frame.</summary>
        public void Release(Key key) => queue.Add((key, false));

        /// <summary>Parses a key name the way binding paths and the host name them ("upArrow", "Z", "enter").</summary>
        public static bool TryParseKey(string name, out Key key)
        {
            key = Key.None;
            if (string.IsNullOrEmpty(name)) return false;
            switch (name.ToLowerInvariant())
            {
                case "up": key = Key.UpArrow; return true;
                case "down": key = Key.DownArrow; return true;
                case "left": key = Key.LeftArrow; return true;
                case "right": key = Key.RightArrow; return true;
                case "return": key = Key.Enter; return true;
                case "esc": key = Key.Escape; return true;
            }
            return Enum.TryParse(name, true, out key) && key != Key.None && Enum.IsDefined(typeof(Key), key);
        }

        private void ApplyQueue()
        {
            InputAction.RunInitialChecks();
            var events = queue.ToArray();
            queue.Clear();
            foreach (var (key, down) in events)
            {
                var control = keys[key];
                if (control.down == down) continue;
                control.down = down;
                if (down) control.pressedFrame = Engine.FrameCount;
                InputAction.Dispatch(key);
            }
        }

        private void Clear()
        {
            queue.Clear();
            foreach (var control in keys.Values)
            {
                control.down = false;
                control.pressedFrame = -1;
            }
        }

#pragma warning disable CA2255 // joining the engine's hooks is what a module initializer is for here
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void JoinEngine()
        {
            Engine.BeforeFrame += () => instance.ApplyQueue();
            Engine.ResetHooks += () =>
            {
                instance.Clear();
                InputAction.ResetAll();
            };
        }
    }

    /// <summary>
    /// An action bound to keys, or to a "2DVector" composite of four keys. While enabled it hears
    /// the keyboard: a Button goes started and performed on press and canceled on release; a Value
    /// goes started and performed when it leaves zero, performed as it changes, canceled back at
    /// zero.
    /// </summary>
    public sealed class InputAction
    {
        private static readonly List<InputAction> enabledActions = new List<InputAction>();

        private readonly string actionName;
        private readonly InputActionType actionType;
        private readonly List<Key> keys = new List<Key>();
        private readonly List<Composite> composites = new List<Composite>();
        private bool enabledValue;
        private int enableCount;
        private bool needsInitialCheck;
        private InputActionPhase phaseValue = InputActionPhase.Disabled;
        private Vector2 lastValue;

        internal sealed class Composite
        {
            public Key up, down, left, right;
        }

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            actionName = name;
            actionType = type;
            if (binding != null) keys.Add(ParsePath(binding));
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            if (!string.Equals(composite, "2DVector", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Only 2DVector composites are known here: " + composite);
            }
            var part = new Composite();
            composites.Add(part);
            return new CompositeSyntax(part);
        }

        private static Key ParsePath(string path)
        {
            const string prefix = "<Keyboard>/";
            if (path == null || !path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ||
                !Keyboard.TryParseKey(path.Substring(prefix.Length), out var key))
            {
                throw new ArgumentException("Unknown binding: " + path);
            }
            return key;
        }

        public void Enable()
        {
            if (enabledValue) return;
            enabledValue = true;
            enableCount++;
            phaseValue = InputActionPhase.Waiting;
            lastValue = Vector2.zero;
            needsInitialCheck = actionType != InputActionType.Button;
            enabledActions.Add(this);
        }

        /// <summary>An action in progress is canceled, as in the engine.</summary>
        public void Disable()
        {
            if (!enabledValue) return;
            enabledValue = false;
            enabledActions.Remove(this);
            needsInitialCheck = false;
            var inProgress = phaseValue == InputActionPhase.Started || phaseValue == InputActionPhase.Performed;
            lastValue = Vector2.zero;
            if (inProgress) Raise(canceled, InputActionPhase.Canceled, Vector2.zero);
            phaseValue = InputActionPhase.Disabled;
        }

        private static TValue Convert<TValue>(Vector2 value) where TValue : struct
        {
            if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)value;
            throw new InvalidOperationException("Cannot read a " + typeof(TValue).Name + " from this action.");
        }

        private bool Binds(Key key) =>
            keys.Contains(key) || composites.Any(c => c.up == key || c.down == key || c.left == key || c.right == key);

        /// <summary>The value of the bound keys now: 1 for a key, the normalized vector of a composite.</summary>
        private Vector2 CurrentValue()
        {
            var keyboard = Keyboard.current;
            foreach (var composite in composites)
            {
                float Down(Key k) => k != Key.None && keyboard[k].isPressed ? 1f : 0f;
                var vector = new Vector2(Down(composite.right) - Down(composite.left), Down(composite.up) - Down(composite.down));
                if (vector != Vector2.zero) return vector.normalized;
            }
            foreach (var key in keys)
            {
                if (keyboard[key].isPressed) return new Vector2(1, 0);
            }
            return Vector2.zero;
        }

        private void Raise(Action<CallbackContext> handlers, InputActionPhase callbackPhase, Vector2 value)
        {
            if (handlers == null) return;
            var context = new CallbackContext(callbackPhase, value);
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(context);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        private void Update(Key changedKey)
        {
            var value = CurrentValue();
            switch (actionType)
            {
                case InputActionType.Button:
                {
                    var pressedNow = Keyboard.current[changedKey].isPressed;
                    lastValue = value;
                    if (phaseValue == InputActionPhase.Waiting && pressedNow && value != Vector2.zero)
                    {
                        StartAndPerform(value);
                    }
                    else if (phaseValue == InputActionPhase.Performed && value == Vector2.zero)
                    {
                        phaseValue = InputActionPhase.Waiting;
                        Raise(canceled, InputActionPhase.Canceled, value);
                    }
                    break;
                }
                case InputActionType.Value:
                    ChangeValue(value);
                    break;
            }
        }

        /// <summary>Started, then performed unless a started handler disabled the action.</summary>
        private void StartAndPerform(Vector2 value)
        {
            phaseValue = InputActionPhase.Started;
            Raise(started, InputActionPhase.Started, value);
            if (!enabledValue) return;
            phaseValue = InputActionPhase.Performed;
            Raise(performed, InputActionPhase.Performed, value);
        }

        private void ChangeValue(Vector2 value)
        {
            if (value == lastValue) return;
            var wasZero = lastValue == Vector2.zero;
            lastValue = value;
            if (value == Vector2.zero)
            {
                phaseValue = InputActionPhase.Waiting;
                Raise(canceled, InputActionPhase.Canceled, value);
            }
            else if (wasZero)
            {
                StartAndPerform(value);
            }
            else
            {
                phaseValue = InputActionPhase.Performed;
                Raise(performed, InputActionPhase.Performed, value);
            }
        }

        /// <summary>
        /// A Value action enabled while its keys are down hears that at the next frame, as the
        /// engine's initial state check does.
        /// </summary>
        internal static void RunInitialChecks()
        {
            foreach (var action in enabledActions.ToArray())
            {
                if (!action.enabledValue || !action.needsInitialCheck) continue;
                action.needsInitialCheck = false;
                var value = action.CurrentValue();
                if (value == Vector2.zero) continue;
                action.ChangeValue(value);
            }
        }

        /// <summary>
        /// Every action enabled when the key changed hears it, in the order they were enabled; one
        /// disabled meanwhile is skipped, one enabled meanwhile waits for the next change.
        /// </summary>
        internal static void Dispatch(Key key)
        {
            foreach (var (action, enabledAs) in enabledActions.Select(a => (a, a.enableCount)).ToArray())
            {
                if (!action.enabledValue || action.enableCount != enabledAs || !action.Binds(key)) continue;
                action.needsInitialCheck = false;
                action.Update(key);
            }
        }

        internal static void ResetAll()
        {
            foreach (var action in enabledActions)
            {
                action.enabledValue = false;
                action.needsInitialCheck = false;
                action.phaseValue = InputActionPhase.Disabled;
                action.lastValue = Vector2.zero;
            }
            enabledActions.Clear();
        }

        public override string ToString() => actionName ?? "<Unnamed>";

        public struct CallbackContext
        {
            private readonly InputActionPhase phaseValue;
            private readonly Vector2 value;

            internal CallbackContext(InputActionPhase phase, Vector2 value)
            {
                phaseValue = phase;
                this.value = value;
            }

            public bool started => phaseValue == InputActionPhase.Started;
            public bool canceled => phaseValue == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(value);
        }

        public struct CompositeSyntax
        {
            private readonly Composite composite;

            internal CompositeSyntax(Composite composite)
            {
                this.composite = composite;
            }

            /// <summary>Binds a part ("Up", "Down", "Left", "Right") of the composite to a key path.</summary>
            public CompositeSyntax With(string name, string binding)
            {
                var key = ParsePath(binding);
                switch (name?.ToLowerInvariant())
                {
                    case "up": composite.up = key; break;
                    case "down": composite.down = key; break;
                    case "left": composite.left = key; break;
                    case "right": composite.right = key; break;
                    default: throw new ArgumentException("Unknown composite part: " + name);
                }
                return this;
            }
        }
    }

    /// <summary>A named group of actions, enabled and disabled together.</summary>
    public sealed class InputActionMap
    {
        private readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null) { }

        public InputAction AddAction(string name, InputActionType type = default, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            actionList.Add(action);
            return action;
        }

        public void Enable()
        {
            foreach (var action in actionList) action.Enable();
        }

        public void Disable()
        {
            foreach (var action in actionList) action.Disable();
        }
    }
}
