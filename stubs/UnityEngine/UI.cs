// A stand-in for the Unity engine: the UI components (Canvas, CanvasGroup, Text, Image, Button,
// Selectable with its navigation, Scrollbar, ScrollRect, VerticalLayoutGroup) and TextMeshPro's
// text. They keep their state; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Only three anchors, numbered 0 to 2, unlike Unity, which has nine with LowerLeft at 6 and
    /// LowerRight at 8.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft,
        LowerLeft,
        LowerRight
    }

    /// <summary>A disabled Canvas hides the texts under it.</summary>
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    /// <summary>Alpha 0 hides the texts under it; interactable false makes its Selectables not interactable.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        private float alphaValue = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        /// <summary>Clamped to 0..1, as in the engine.</summary>
        public float alpha
        {
            get => alphaValue;
            set => alphaValue = Mathf.Clamp01(value);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [NonSerialized] private Material defaultMaterial;

        public Sprite sprite;

        /// <summary>The material the image renders with: a plain default material.</summary>
        public virtual Material materialForRendering => defaultMaterial ??= new Material("Default UI Material");
    }

    public class Text : MaskableGraphic
    {
        private string textValue = string.Empty;

        public virtual string text
        {
            get => textValue;
            set => textValue = value ?? string.Empty;
        }
    }

    [Serializable]
    public struct Navigation : IEngineCloneable
    {
        /// <summary>
        /// Only Automatic and Explicit exist here, unlike Unity, which also has None, Horizontal
        /// and Vertical, and numbers Automatic 3.
        /// </summary>
        public enum Mode
        {
            Automatic,
            Explicit
        }

        private Mode modeValue;
        private Selectable up;
        private Selectable down;
        private Selectable left;
        private Selectable right;

        public Mode mode { get => modeValue; set => modeValue = value; }
        public Selectable selectOnUp { get => up; set => up = value; }
        public Selectable selectOnDown { get => down; set => down = value; }
        public Selectable selectOnLeft { get => left; set => left = value; }
        public Selectable selectOnRight { get => right; set => right = value; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };

        public object CloneWith(Func<Object, Object> remap) => new Navigation
        {
            mode = mode,
            selectOnUp = remap(up) as Selectable,
            selectOnDown = remap(down) as Selectable,
            selectOnLeft = remap(left) as Selectable,
            selectOnRight = remap(right) as Selectable
        };
    }

    /// <summary>
    /// Navigation: Explicit goes to the set targets; Automatic goes to the previous (up, left) or
    /// next (down, right) active, interactable Selectable sibling.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        private Navigation navigationValue = Navigation.defaultNavigation;
        private bool interactableValue = true;

        public Navigation navigation
        {
            get => navigationValue;
            set => navigationValue = value;
        }

        /// <summary>Interactable itself and under no CanvasGroup that is not interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactableValue) return false;
            for (var current = transform; current != null; current = current.parent)
            {
                foreach (var group in current.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable) return false;
                }
            }
            return true;
        }

        internal Selectable Find(MoveDirection direction)
        {
            var nav = navigationValue;
            if (nav.mode == Navigation.Mode.Explicit)
            {
                switch (direction)
                {
                    case MoveDirection.Up: return nav.selectOnUp;
                    case MoveDirection.Down: return nav.selectOnDown;
                    case MoveDirection.Left: return nav.selectOnLeft;
                    case MoveDirection.Right: return nav.selectOnRight;
                    default: return null;
                }
            }

            // Automatic takes the nearest active, interactable sibling in hierarchy order, unlike
            // Unity, which searches all Selectables by their position in the chosen direction.
            var parent = transform.parent;
            if (parent == null) return null;
            var step = direction == MoveDirection.Up || direction == MoveDirection.Left ? -1 : 1;
            for (var i = transform.GetSiblingIndex() + step; i >= 0 && i < parent.childCount; i += step)
            {
                var candidate = parent.GetChild(i).gameObject.GetComponent<Selectable>();
                if (candidate != null && candidate.IsActive() && candidate.IsInteractable())
                {
                    return candidate;
                }
            }
            return null;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        private ButtonClickedEvent onClickValue = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => onClickValue;
            set => onClickValue = value;
        }

        /// <summary>Invokes onClick when the button is active, enabled and interactable, as a submit or click does.</summary>
        internal void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClickValue.Invoke();
        }
    }

    public class Scrollbar : Selectable
    {
        private float valueField;

        /// <summary>0..1; for a vertical list 1 is the top.</summary>
        public float value
        {
            get => valueField;
            set => valueField = Mathf.Clamp01(value);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public bool horizontal = true;
        public bool vertical = true;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        private TextAnchor childAlignmentValue = TextAnchor.UpperLeft;

        public TextAnchor childAlignment
        {
            get => childAlignmentValue;
            set => childAlignmentValue = value;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
    {
        private string textValue = string.Empty;

        public string text
        {
            get => textValue;
            set => textValue = value ?? string.Empty;
        }
    }
}
