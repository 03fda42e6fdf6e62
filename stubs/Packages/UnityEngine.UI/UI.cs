// Stand-in for UnityEngine.UI: the UI components hold their state and raise their events; they draw nothing.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Host;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color graphicColor = Color.white;
        public virtual Color color { get => graphicColor; set => graphicColor = value; }
        public virtual Material material { get; set; }
        public Material materialForRendering => material;
        public virtual Texture mainTexture => null;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        public static Material defaultGraphicMaterial => new Material((Shader)null);
        /// <summary>
        /// Sets the alpha of color at once and ignores duration and ignoreTimeScale. Unity instead
        /// fades the CanvasRenderer's color over time and leaves color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
        /// <summary>
        /// Assigns target to color at once and ignores duration and useAlpha. Unity tweens the
        /// CanvasRenderer's color instead.
        /// </summary>
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) => color = target;
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void Rebuild(CanvasUpdate update) { }
    }

    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }


    public class Text : MaskableGraphic, IHostDescribe
    {
        string value = "";
        public virtual string text { get => value; set => this.value = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public bool supportRichText { get; set; } = true;
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool alignByGeometry { get; set; }
        /// <summary>
        /// Width is estimated as 0.6 of fontSize per character and height as 1.2 of fontSize per
        /// line; no font metrics are read. For example, "Hello" at size 20 gives 5 × 20 × 0.6 = 60.
        /// </summary>
        public float preferredWidth => value.Length * fontSize * 0.6f;
        public float preferredHeight => (value.Count(c => c == '\n') + 1) * fontSize * 1.2f;
        TextGenerator generator;
        public TextGenerator cachedTextGenerator => generator ?? (generator = new TextGenerator(this));
        string IHostDescribe.Describe() => "\"" + value.Replace("\n", "\\n") + "\"";
    }

    public class TextGenerator
    {
        readonly Text text;
        public TextGenerator() { }
        internal TextGenerator(Text text) { this.text = text; }
        /// <summary>
        /// Always one line and zero characters, whatever the text. Unity's generator reports the
        /// counts of its last layout.
        /// </summary>
        public int lineCount => 1;
        public int characterCount => 0;

        /// <summary>The size best fit gives its text: the largest from the text's maximum down to its minimum at which
        /// the text fits its rectangle's width; without best fit, the text's own size.</summary>
        public int fontSizeUsedForBestFit
        {
            get
            {
                // A generator made with the public constructor has no Text, so it reports 14.
                // Otherwise, text of 10 characters in a 100-wide rectangle with sizes 10 to 40
                // yields 16, because 10 × 16 × 0.6 = 96 is no more than 100.
                if (text == null) return 14;
                if (!text.resizeTextForBestFit) return text.fontSize;
                var width = ((RectTransform)text.transform).rect.width;
                for (var size = text.resizeTextMaxSize; size > text.resizeTextMinSize; size--)
                    if (text.text.Length * size * 0.6f <= width) return size;
                return text.resizeTextMinSize;
            }
        }
    }

    public class Image : MaskableGraphic, IHostDescribe
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
        public enum Origin180 { Bottom, Left, Top, Right }
        public enum Origin360 { Bottom, Right, Top, Left }

        float fill = 1f;
        public Sprite sprite { get; set; }
        /// <summary>
        /// Setting overrideSprite replaces sprite here. In Unity, overrideSprite is a separate
        /// value shown in place of sprite, and sprite is kept.
        /// </summary>
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        public bool fillCenter { get; set; } = true;
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
        public float alphaHitTestMinimumThreshold { get; set; }
        public override Texture mainTexture => sprite?.texture;
        public float preferredWidth => sprite != null ? sprite.rect.width : 0;
        public float preferredHeight => sprite != null ? sprite.rect.height : 0;
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
        string IHostDescribe.Describe()
        {
            var s = "[image" + (sprite != null ? ": " + sprite.name : "");
            if (type == Type.Filled) s += $" fill {fill:0.##}";
            return s + "]";
        }
    }

    public class RawImage : MaskableGraphic, IHostDescribe
    {
        public Texture texture { get; set; }
        public override Texture mainTexture => texture;
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public void SetNativeSize() { if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
        string IHostDescribe.Describe() => "[raw image" + (texture != null ? ": " + texture.name : "") + "]";
    }

    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, selectedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f };
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite;
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        bool isInteractable = true;
        public bool interactable { get => isInteractable; set => isInteractable = value; }
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Animator animator => GetComponent<Animator>();
        public virtual bool IsInteractable()
        {
            if (!isInteractable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
                if (g != null && g.ignoreParentGroups) break;
            }
            return true;
        }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        /// <summary>
        /// Always null, so navigation finds no neighbour. Unity searches by the navigation mode and
        /// the layout.
        /// </summary>
        public Selectable FindSelectableOnDown() => null;
        public Selectable FindSelectableOnUp() => null;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler, IHostDescribe
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is never read, which is why OnSubmit can pass null. Unity also ignores
            // clicks that are not made with the left button.
            if (!IsActive() || !IsInteractable())
            {
                Console.Out.WriteLine($"click: {name} is not interactable");
                return;
            }
            clicked.Invoke();
        }
        public virtual void OnSubmit(BaseEventData eventData) => OnPointerClick(null);
        string IHostDescribe.Describe() => IsInteractable() ? "[button]" : "[button, off]";
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler, IHostDescribe, IHostToggleTarget
    {
        public enum ToggleTransition { None, Fade }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup toggleGroup;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        public ToggleTransition toggleTransition { get; set; }
        public ToggleGroup group
        {
            get => toggleGroup;
            set { toggleGroup?.UnregisterToggle(this); toggleGroup = value; toggleGroup?.RegisterToggle(this); if (on) toggleGroup?.NotifyToggleOn(this); }
        }
        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (on == value) return;
            if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && toggleGroup.ActiveToggles().All(t => t == this) && notify && IsActive()) return;
            on = value;
            // Shows and hides the check graphic by enabling and disabling it. Unity keeps the
            // graphic enabled and changes its alpha, fading it when toggleTransition is Fade.
            if (graphic != null) graphic.enabled = value;
            if (value) toggleGroup?.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { Console.Out.WriteLine($"click: {name} is not interactable"); return; }
            isOn = !isOn;
        }
        public virtual void OnSubmit(BaseEventData eventData) => OnPointerClick(null);
        void IHostToggleTarget.SetOn(bool value) => isOn = value;
        string IHostDescribe.Describe() => on ? "[x]" : "[ ]";
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);
        public void NotifyToggleOn(Toggle toggle) => NotifyToggleOn(toggle, true);
        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // Toggles that were never registered are accepted here. Unity throws ArgumentException
            // for a toggle that is not in the group.
            foreach (var t in toggles.ToList())
                if (t != toggle && t != null)
                {
                    if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
                }
        }
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t != null && t.isOn);
        public bool AnyTogglesOn() => ActiveToggles().Any();
        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
        public void SetAllTogglesOff() => SetAllTogglesOff(true);
        public void SetAllTogglesOff(bool sendCallback)
        {
            var keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in toggles.ToList()) if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            allowSwitchOff = keep;
        }
        /// <summary>
        /// Does nothing. Unity switches on the first toggle when none is on and allowSwitchOff is
        /// false.
        /// </summary>
        public void EnsureValidState() { }
    }

    public class InputField : Selectable, IHostDescribe, IHostTypeTarget, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        string value = "";
        bool focused;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnChangeEvent onValueChange { get => onValueChanged; set => onValueChanged = value; }
        public OnValidateInput onValidateInput { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        ContentType content;
        public ContentType contentType
        {
            get => content;
            set
            {
                content = value;
                if (value == ContentType.Password || value == ContentType.Pin) inputType = InputType.Password;
                else if (value != ContentType.Custom) inputType = value == ContentType.Autocorrected ? InputType.AutoCorrect : InputType.Standard;
            }
        }
        public InputType inputType { get; set; }
        bool Masked => inputType == InputType.Password;
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public int characterLimit { get; set; }
        public char asteriskChar { get; set; } = '*';
        public bool readOnly { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public int caretPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public bool isFocused => focused;
        public bool multiLine => lineType != LineType.SingleLine;
        /// <summary>
        /// Always false, because input is never canceled here.
        /// </summary>
        public bool wasCanceled => false;
        public string text { get => value; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string input, bool notify)
        {
            // Only null and characterLimit are handled. characterValidation and lineType leave the
            // stored text unchanged, so newlines survive even on a single-line field.
            input = input ?? "";
            if (characterLimit > 0 && input.Length > characterLimit) input = input.Substring(0, characterLimit);
            if (value == input) return;
            value = input;
            ForceLabelUpdate();
            if (notify) onValueChanged.Invoke(value);
        }
        public void ActivateInputField() => focused = true;
        public void DeactivateInputField() => focused = false;
        public void ForceLabelUpdate()
        {
            if (textComponent != null) textComponent.text = Masked ? new string(asteriskChar, value.Length) : value;
        }
        public void MoveTextEnd(bool shift) => caretPosition = value.Length;
        public override void Select() { base.Select(); focused = true; }
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        void IHostTypeTarget.Type(string input)
        {
            if (!IsInteractable() || readOnly) { Console.Out.WriteLine($"type: {name} is not interactable"); return; }
            focused = true;
            if (onValidateInput != null)
            {
                var built = "";
                foreach (var ch in input)
                {
                    // Each character is checked against the text built so far; a returned '\0'
                    // drops it. characterValidation is not applied on this path either.
                    var c = onValidateInput(built, built.Length, ch);
                    if (c != '\0') built += c;
                }
                input = built;
            }
            text = input;
            focused = false;
            onEndEdit.Invoke(value);
            onSubmit.Invoke(value);
        }
        string IHostDescribe.Describe() => "[input: \"" + (Masked ? new string('*', value.Length) : value) + "\"]";
    }


    public class Dropdown : Selectable, IPointerClickHandler, IHostDescribe, IHostSelectTarget
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class OptionDataList { public List<OptionData> options { get; set; } = new List<OptionData>(); }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        int selected;
        List<OptionData> optionList = new List<OptionData>();
        public List<OptionData> options { get => optionList; set { optionList = value ?? new List<OptionData>(); RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public Text captionText { get; set; }
        public Image captionImage { get; set; }
        public Text itemText { get; set; }
        public RectTransform template { get; set; }
        public int value { get => selected; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int input, bool notify)
        {
            // With no options the value becomes 0 here. Unity leaves the value unchanged when the
            // list is empty.
            input = optionList.Count == 0 ? 0 : Mathf.Clamp(input, 0, optionList.Count - 1);
            if (selected == input) return;
            selected = input;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(selected);
        }
        public void AddOptions(List<OptionData> list) { optionList.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { optionList.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { optionList.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { optionList.Clear(); selected = 0; RefreshShownValue(); }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = selected < optionList.Count ? optionList[selected].text ?? "" : "";
            if (captionImage != null) captionImage.sprite = selected < optionList.Count ? optionList[selected].image : null;
        }
        /// <summary>
        /// Show and Hide open no list, so options can be chosen only through value.
        /// </summary>
        public void Show() { }
        public void Hide() { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
        void IHostSelectTarget.Select(string index)
        {
            if (!IsInteractable()) { Console.Out.WriteLine($"select: {name} is not interactable"); return; }
            value = int.Parse(index, CultureInfo.InvariantCulture);
        }
        string IHostDescribe.Describe() => $"[dropdown {selected}: \"{(selected < optionList.Count ? optionList[selected].text : "")}\" of {optionList.Count}]";
    }

    public class Slider : Selectable, IHostDescribe, IHostSelectTarget
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float current;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public Direction direction { get; set; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public float value { get => current; set => Set(value, true); }
        public float normalizedValue { get => Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, current); set => value = Mathf.Lerp(minValue, maxValue, value); }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            input = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) input = Mathf.Round(input);
            if (current == input) return;
            current = input;
            if (notify) onValueChanged.Invoke(current);
        }
        void IHostSelectTarget.Select(string v) => value = float.Parse(v, CultureInfo.InvariantCulture);
        string IHostDescribe.Describe() => $"[slider {current:0.##} of {minValue:0.##}..{maxValue:0.##}]";
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float current;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get; set; } = 0.2f;
        public int numberOfSteps { get; set; }
        /// <summary>
        /// numberOfSteps is ignored. Unity rounds the value to the nearest step when there are more
        /// than one.
        /// </summary>
        public float value { get => current; set { var v = Mathf.Clamp01(value); if (v == current) return; current = v; onValueChanged.Invoke(v); } }
        public void SetValueWithoutNotify(float v) => current = Mathf.Clamp01(v);
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 normalized = new Vector2(0, 1);
        RectTransform contentRect;
        public RectTransform content
        {
            get
            {
                // Finds a child at "Viewport/Content" or "Content" when none is assigned. Unity
                // does not search and stays null until content is set.
                if (contentRect == null && gameObject != null)
                {
                    var found = transform.Find("Viewport/Content") ?? transform.Find("Content");
                    contentRect = (RectTransform)found;
                }
                return contentRect;
            }
            set => contentRect = value;
        }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public Vector2 velocity { get; set; }
        /// <summary>
        /// The position is only stored and reported; no content moves and it is not derived from
        /// the content's bounds. Unity derives it from the content's bounds and moves the content
        /// on assignment.
        /// </summary>
        public Vector2 normalizedPosition { get => normalized; set { if (normalized == value) return; normalized = value; onValueChanged.Invoke(value); } }
        public float horizontalNormalizedPosition { get => normalized.x; set => normalizedPosition = new Vector2(value, normalized.y); }
        public float verticalNormalizedPosition { get => normalized.y; set => normalizedPosition = new Vector2(normalized.x, value); }
        public void StopMovement() => velocity = Vector2.zero;
        public void Rebuild(CanvasUpdate executing) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
    }

    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
    public class RectMask2D : UIBehaviour { }
    public class GraphicRaycaster : BaseRaycaster { public bool ignoreReversedGraphics { get; set; } = true; }
    public class BaseMeshEffect : UIBehaviour { }
    public class Shadow : BaseMeshEffect { public Color effectColor { get; set; } = Color.black; public Vector2 effectDistance { get; set; } = new Vector2(1, -1); }
    public class Outline : Shadow { }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(1920, 1080);
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        /// <summary>
        /// The layout methods are empty, so children keep their own positions and sizes.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Neither call recalculates anything, so sizes stay as they were last set.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
    public static class LayoutUtility
    {
        /// <summary>
        /// Returns the rectangle's current size instead of a size computed from its layout
        /// elements.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect) => rect.rect.width;
        public static float GetPreferredHeight(RectTransform rect) => rect.rect.height;
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // cam is ignored and the result is always true. Unity casts a ray through the camera
            // and returns false when it misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => RectangleContainsScreenPoint(rect, screenPoint);
        /// <summary>
        /// Returns worldPoint unchanged, ignoring cam, so world and screen coordinates are treated
        /// as the same.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
    }
}
