// Stand-in for UnityEngine's UI (RectTransform, Canvas, UnityEngine.UI's Graphic/Image/Text/InputField, EventSystems.UIBehaviour):
// plain, in-process; not Unity's code. Nothing is drawn or laid out by a canvas: the components keep their values, and the
// RectTransform works out its rect and anchored position from its anchors, size and parent with simple geometry.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
    }

    // A Transform with a rectangle. rect size = parent rect size * (anchorMax - anchorMin) + sizeDelta; a root canvas is the
    // size of the screen. localPosition = the anchors' reference point in the parent rect (lerped by pivot) + anchoredPosition.
    public class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set => KeepAnchoredPosition(() => _anchorMin = value);
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set => KeepAnchoredPosition(() => _anchorMax = value);
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => KeepAnchoredPosition(() => _pivot = value);
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                Vector3 local = localPosition;
                return new Vector2(local.x - reference.x, local.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        // Lower-left corner relative to the anchors.
        public Vector2 offsetMin
        {
            get
            {
                Vector2 p = anchoredPosition;
                return new Vector2(p.x - _sizeDelta.x * _pivot.x, p.y - _sizeDelta.y * _pivot.y);
            }
            set
            {
                Vector2 old = offsetMin;
                Vector2 d = new Vector2(value.x - old.x, value.y - old.y);
                Vector2 p = anchoredPosition;
                _sizeDelta = new Vector2(_sizeDelta.x - d.x, _sizeDelta.y - d.y);
                anchoredPosition = new Vector2(p.x + d.x * (1f - _pivot.x), p.y + d.y * (1f - _pivot.y));
            }
        }

        // The rectangle in local space, around the pivot.
        public Rect rect
        {
            get
            {
                Vector2 size;
                if (!(parent is RectTransform) && GetComponent<Canvas>() != null)
                {
                    size = new Vector2(Screen.width, Screen.height);
                }
                else
                {
                    Rect parentRect = ParentRect();
                    size = new Vector2(parentRect.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x,
                        parentRect.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
                }
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        // The screen's size changes (the root canvases' size): every RectTransform keeps its anchored position, as in Unity.
        internal static void KeepAnchoredPositions(Action resize)
        {
            var kept = EngineRuntime.LiveObjects().Select(g => g.transform).OfType<RectTransform>().Select(t => (t, t.anchoredPosition)).ToList();
            resize();
            kept.ForEach(k => k.t.anchoredPosition = k.anchoredPosition);
        }

        private Rect ParentRect() => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
            float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(parentRect.x + parentRect.width * ax, parentRect.y + parentRect.height * ay);
        }

        private void KeepAnchoredPosition(Action change)
        {
            Vector2 position = anchoredPosition;
            change();
            anchoredPosition = position;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    // Draws nothing; keeps its colour. SetAllDirty (a redraw request in Unity) does nothing.
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetAllDirty()
        {
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public int fontSize { get; set; } = 14;

        public float lineSpacing { get; set; } = 1f;

        // An estimate (no font metrics here): half the font size per character of the longest line.
        public virtual float preferredWidth => _text.Length == 0 ? 0f : _text.Replace("\r\n", "\n").Split('\n').Max(l => l.Length) * 0.5f * fontSize;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    // No keyboard reaches it: DeactivateInputField (focus lost or submit) ends the edit.
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string _text = "";
        private int _caretPosition;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public bool isFocused { get; private set; }

        public int caretPosition
        {
            get => _caretPosition;
            set => _caretPosition = Math.Clamp(value, 0, _text.Length);
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !interactable)
            {
                return;
            }
            isFocused = true;
            _caretPosition = _text.Length;
        }

        // Ends editing: loses focus and sends onEndEdit with the text.
        public void DeactivateInputField()
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            onEndEdit?.Invoke(_text);
        }

        internal override void OnBecameInactiveOrDisabled()
        {
            base.OnBecameInactiveOrDisabled();
            DeactivateInputField();
        }

        // Listeners added at run time are not copied (as in Unity).
        internal override void OnCloned(Component source)
        {
            base.OnCloned(source);
            onEndEdit = new SubmitEvent();
            isFocused = false;
        }
    }
}
