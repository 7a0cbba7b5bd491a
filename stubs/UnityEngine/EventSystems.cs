// A stand-in for the Unity engine: the EventSystem (selection, keyboard navigation and submit,
// a host-side pointer click), its input module, and the screen as text for the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down }

    public interface IEventSystemHandler { }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>
    /// The module does the keyboard's part of the UI while it and the EventSystem are enabled.
    /// </summary>
    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();
    }

    /// <summary>
    /// Holds the selection. <see cref="current"/> is the most recently enabled EventSystem; a
    /// disabled one is not current, as in the engine. Its Update lets its enabled input module
    /// process the keys.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        [NonSerialized] private GameObject selected;
        [NonSerialized] private bool selectionGuard;

        private static void ResetState() => systems.Clear();

        public static EventSystem current
        {
            get
            {
                for (var i = systems.Count - 1; i >= 0; i--)
                {
                    if (systems[i] != null) return systems[i];
                }
                return null;
            }
        }

        /// <summary>Selected when the event system starts, as the scene stores it.</summary>
        public GameObject firstSelectedGameObject;

        public GameObject currentSelectedGameObject => selected;

        protected virtual void Start()
        {
            if (firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
        }

        protected virtual void OnEnable()
        {
            systems.Remove(this);
            systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selectedObject)
        {
            if (selectionGuard)
            {
                Debug.LogError("Attempting to select " + (selectedObject != null ? selectedObject.name : "null") + " while already selecting an object.");
                return;
            }
            if (selectedObject == selected) return;

            selectionGuard = true;
            try
            {
                selected = selectedObject;
                Execute<ISelectHandler>(selected, handler => handler.OnSelect(new BaseEventData(this)));
            }
            finally
            {
                selectionGuard = false;
            }
        }

        /// <summary>
        /// Calls the handlers on the object's active, enabled components; a script's exception is
        /// logged, as the engine's ExecuteEvents does.
        /// </summary>
        internal static void Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (var component in target.GetComponents<Component>())
            {
                if (!(component is T handler)) continue;
                if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                try
                {
                    call(handler);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        protected virtual void Update()
        {
            if (current != this) return;
            foreach (var module in GetComponents<BaseInputModule>())
            {
                if (!module.isActiveAndEnabled) continue;
                module.Process();
                return;
            }
        }

        /// <summary>The module is enabled on the current, enabled EventSystem.</summary>
        internal static bool InputIsLive(out EventSystem system)
        {
            system = current;
            return system != null && system.isActiveAndEnabled && system.GetComponents<BaseInputModule>().Any(m => m.isActiveAndEnabled);
        }

        /// <summary>Moves the selection one step from the selected object's Selectable.</summary>
        internal void Move(MoveDirection direction)
        {
            var from = selected;
            if (from == null || !from.activeInHierarchy) return;
            var selectable = from.GetComponent<Selectable>();
            if (selectable == null || !selectable.IsActive()) return;
            var target = selectable.Find(direction);
            if (target != null && target.IsActive()) SetSelectedGameObject(target.gameObject);
        }

        /// <summary>Presses the selected Button, if it is enabled and interactable.</summary>
        internal void Submit()
        {
            var target = selected;
            if (target == null || !target.activeInHierarchy) return;
            Press(target.GetComponent<Button>());
        }

        private static void Press(Button button)
        {
            if (button == null) return;
            try
            {
                button.Press();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        /// <summary>
        /// Host side: a pointer click on an object. While the current EventSystem and its input
        /// module are enabled, the nearest object at or above it with a select handler (a
        /// Selectable or a script) is selected, or the selection cleared if there is none, and the
        /// nearest Button at or above it is pressed. Then OnMouseUp goes to the object's scripts
        /// when it has a collider.
        /// </summary>
        public static void Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return;
            if (InputIsLive(out var system))
            {
                GameObject selectTarget = null;
                for (var t = target.transform; t != null && selectTarget == null; t = t.parent)
                {
                    if (t.gameObject.GetComponents<Component>().Any(c => (c is ISelectHandler || c is Selectable) && ((Behaviour)c).isActiveAndEnabled))
                    {
                        selectTarget = t.gameObject;
                    }
                }
                system.SetSelectedGameObject(selectTarget);

                for (var t = target.transform; t != null; t = t.parent)
                {
                    var button = t.gameObject.GetComponent<Button>();
                    if (button != null && button.isActiveAndEnabled)
                    {
                        Press(button);
                        break;
                    }
                }
            }
            if (target != null && target.activeInHierarchy && target.GetComponent<Collider2D>() != null) target.SendMessage("OnMouseUp");
        }

        /// <summary>
        /// Host side: the screen as text. Every Text and TextMeshProUGUI that is active in the
        /// hierarchy and enabled, under no enabled CanvasGroup at alpha 0 and no disabled Canvas
        /// (the object itself included), in hierarchy order, with its path ("/Root/Child").
        /// </summary>
        public static List<(string path, string text)> VisibleTexts()
        {
            var result = new List<(string, string)>();
            foreach (var root in Object.FindObjectsOfType<GameObject>(false).Where(g => g.transform.parent == null))
            {
                Collect(root.transform, "", result);
            }
            return result;
        }

        private static void Collect(Transform node, string parentPath, List<(string, string)> result)
        {
            var gameObject = node.gameObject;
            if (!gameObject.activeInHierarchy) return;
            foreach (var group in gameObject.GetComponents<CanvasGroup>())
            {
                if (group.enabled && group.alpha <= 0f) return;
            }
            foreach (var canvas in gameObject.GetComponents<Canvas>())
            {
                if (!canvas.enabled) return;
            }

            var path = parentPath + "/" + gameObject.name;
            foreach (var component in gameObject.GetComponents<Behaviour>())
            {
                if (!component.enabled) continue;
                if (component is Text text) result.Add((path, text.text));
                else if (component is TMPro.TextMeshProUGUI tmp) result.Add((path, tmp.text));
            }
            for (var i = 0; i < node.childCount; i++) Collect(node.GetChild(i), path, result);
        }

#pragma warning disable CA2255 // joining the engine's hooks is what a module initializer is for here
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void JoinEngine() => Engine.ResetHooks += ResetState;
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>
    /// The keyboard's part of the UI: an arrow key pressed this frame moves the selection (the
    /// larger axis wins, vertical on a tie), Enter pressed this frame submits.
    /// </summary>
    public class InputSystemUIInputModule : EventSystems.BaseInputModule
    {
        public override void Process()
        {
            var system = GetComponent<EventSystems.EventSystem>();
            if (system == null) return;
            var keyboard = Keyboard.current;

            var x = (keyboard[Key.RightArrow].wasPressedThisFrame ? 1 : 0) - (keyboard[Key.LeftArrow].wasPressedThisFrame ? 1 : 0);
            var y = (keyboard[Key.UpArrow].wasPressedThisFrame ? 1 : 0) - (keyboard[Key.DownArrow].wasPressedThisFrame ? 1 : 0);
            if (x != 0 || y != 0)
            {
                var direction = Math.Abs(x) > Math.Abs(y)
                    ? (x > 0 ? EventSystems.MoveDirection.Right : EventSystems.MoveDirection.Left)
                    : (y > 0 ? EventSystems.MoveDirection.Up : EventSystems.MoveDirection.Down);
                system.Move(direction);
            }

            if (keyboard[Key.Enter].wasPressedThisFrame) system.Submit();
        }
    }
}
