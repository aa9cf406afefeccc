// Stand-in for UnityEngine's UI (RectTransform, Canvas, Font, UnityEngine.UI's Graphic/Image/Text/InputField, EventSystems.UIBehaviour):
// plain, in-process; not Unity's code. Nothing is drawn or laid out by a canvas: the components keep their values, and the
// RectTransform works out its rect and anchored position from its anchors, size and parent with simple geometry.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>A font placeholder: only its name.</summary>
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public Camera worldCamera { get; set; }

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public float scaleFactor { get; set; } = 1f;

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
    }

    /// <summary>A Transform with a rectangle. rect size = parent rect size * (anchorMax - anchorMin) + sizeDelta; a root canvas is the
    /// size of the screen. localPosition = the anchors' reference point in the parent rect (lerped by pivot) + anchoredPosition.</summary>
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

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

        /// <summary>Lower-left corner relative to the anchors.</summary>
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

        /// <summary>Upper-right corner relative to the anchors.</summary>
        public Vector2 offsetMax
        {
            get
            {
                Vector2 p = anchoredPosition;
                return new Vector2(p.x + _sizeDelta.x * (1f - _pivot.x), p.y + _sizeDelta.y * (1f - _pivot.y));
            }
            set
            {
                Vector2 old = offsetMax;
                Vector2 d = new Vector2(value.x - old.x, value.y - old.y);
                Vector2 p = anchoredPosition;
                _sizeDelta = new Vector2(_sizeDelta.x + d.x, _sizeDelta.y + d.y);
                anchoredPosition = new Vector2(p.x + d.x * _pivot.x, p.y + d.y * _pivot.y);
            }
        }

        /// <summary>The rectangle in local space, around the pivot.</summary>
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

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect parentRect = ParentRect();
            if (axis == Axis.Horizontal)
            {
                _sizeDelta = new Vector2(size - parentRect.width * (_anchorMax.x - _anchorMin.x), _sizeDelta.y);
            }
            else
            {
                _sizeDelta = new Vector2(_sizeDelta.x, size - parentRect.height * (_anchorMax.y - _anchorMin.y));
            }
        }

        /// <summary>The screen's size changes (the root canvases' size): every RectTransform keeps its anchored position, as in Unity.</summary>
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

    /// <summary>Draws nothing; keeps its colour. The Set*Dirty calls (a redraw request in Unity) only count.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        private Color _color = Color.white;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        public Canvas canvas => GetComponentInParent<Canvas>();

        internal int DirtyCount { get; private set; }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty() => DirtyCount++;

        public virtual void SetVerticesDirty() => DirtyCount++;

        public virtual void SetMaterialDirty() => DirtyCount++;
    }

    public class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public Type type { get; set; } = Type.Simple;

        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Math.Clamp(value, 0f, 1f);
        }
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public float lineSpacing { get; set; } = 1f;

        /// <summary>An estimate (no font metrics here): half the font size per character of the longest line.</summary>
        public virtual float preferredWidth => _text.Length == 0 ? 0f : Lines().Max(l => l.Length) * 0.5f * fontSize;

        /// <summary>An estimate: one font size times line spacing per line.</summary>
        public virtual float preferredHeight => _text.Length == 0 ? 0f : Lines().Length * fontSize * lineSpacing;

        private string[] Lines() => _text.Replace("\r\n", "\n").Split('\n');
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>No keyboard reaches it by itself: set text, then DeactivateInputField (focus lost or submit) ends the edit.</summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";
        private int _caretPosition;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>The Text that shows the typed text (kept in step with <see cref="text"/>).</summary>
        public Text textComponent { get; set; }

        public int characterLimit { get; set; }

        public bool isFocused { get; private set; }

        public string text
        {
            get => _text;
            set => SetText(value, true);
        }

        public int caretPosition
        {
            get => _caretPosition;
            set => _caretPosition = Math.Clamp(value, 0, _text.Length);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public void ActivateInputField()
        {
            if (!IsActive() || !interactable)
            {
                return;
            }
            isFocused = true;
            _caretPosition = _text.Length;
        }

        /// <summary>Ends editing: loses focus and sends onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            onEndEdit?.Invoke(_text);
        }

        private void SetText(string value, bool notify)
        {
            value ??= "";
            if (characterLimit > 0 && value.Length > characterLimit)
            {
                value = value.Substring(0, characterLimit);
            }
            if (value == _text)
            {
                return;
            }
            _text = value;
            _caretPosition = Math.Min(_caretPosition, _text.Length);
            if (textComponent != null)
            {
                textComponent.text = value;
            }
            if (notify)
            {
                onValueChanged?.Invoke(value);
            }
        }

        internal override void OnBecameInactiveOrDisabled()
        {
            base.OnBecameInactiveOrDisabled();
            DeactivateInputField();
        }

        /// <summary>Listeners added at run time are not copied (as in Unity).</summary>
        internal override void OnCloned(Component source)
        {
            base.OnCloned(source);
            onEndEdit = new SubmitEvent();
            onValueChanged = new OnChangeEvent();
            isFocused = false;
        }
    }
}
