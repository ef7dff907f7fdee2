// Stand-in for UnityEngine.UI (graphics, Image, Text, Selectable, Button, Toggle, Slider, layout components) and the UnityEngine Canvas, CanvasGroup and CanvasRenderer: they hold their values and run their events; nothing is drawn.
using System;
using System.Collections;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    // The per-graphic alpha that Graphic.CrossFadeAlpha drives (the graphic's color is left alone, as in Unity).
    public sealed class CanvasRenderer : Component
    {
        float alphaValue = 1f;
        public float GetAlpha() { return alphaValue; }
        public void SetAlpha(float alpha) { alphaValue = alpha; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        public static Material defaultGraphicMaterial { get { return s_DefaultMaterial ?? (s_DefaultMaterial = new Material((Shader)null) { name = "Default UI Material" }); } }

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        int tweenId;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer cr = canvasRenderer;
            float from = cr.GetAlpha();
            int id = ++tweenId;
            if (duration <= 0f || !gameObject.activeInHierarchy) { cr.SetAlpha(alpha); return; }
            StartCoroutine(Fade(cr, from, alpha, duration, ignoreTimeScale, id));
        }

        IEnumerator Fade(CanvasRenderer cr, float from, float to, float duration, bool unscaled, int id)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                if (id != tweenId || cr == null) yield break;
                elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            if (id == tweenId && cr != null) cr.SetAlpha(to);
        }

        // False when a CanvasGroup on the object or above it stops raycasts (up to one that ignores its parents).
        internal static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        bool pointerDown, pointerInside;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Selectable here has no transition: hovering, pressing or disabling never tints or swaps
        /// the target graphic as Unity's color, sprite or animation transitions do, and there is no
        /// navigation between selectables.
        /// </summary>
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        // Interactable, and every CanvasGroup above allows interaction (up to one that ignores its parents).
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        protected bool IsPressed() { return IsActive() && pointerDown && pointerInside; }
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsActive() && IsInteractable()) pointerDown = true; }
        public virtual void OnPointerUp(PointerEventData eventData) { pointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; }
        protected override void OnDisable() { pointerDown = pointerInside = false; base.OnDisable(); }

        // A copy made by Instantiate (components are copied member by member) gets its own UnityEvents on first use:
        // the persistent calls are kept, those aimed inside the copied objects are pointed at the copies, runtime listeners are not.
        int ownerId;
        WeakReference<Selectable> origin;
        Selectable cloneSource;
        protected Selectable() { ownerId = GetInstanceID(); origin = new WeakReference<Selectable>(this); }
        protected T Own<T>(ref T evt) where T : UnityEventBase
        {
            if (ownerId != GetInstanceID())
            {
                ownerId = GetInstanceID();
                origin.TryGetTarget(out cloneSource);
                origin = new WeakReference<Selectable>(this);
                OwnEvents();
                cloneSource = null;
            }
            return evt;
        }
        protected virtual void OwnEvents() { }
        protected void Fresh<T>(ref T evt) where T : UnityEventBase
        {
            if (evt == null) return;
            evt = (T)evt.CloneEvent();
            foreach (var call in evt.calls) call.target = CopyOf(call.target);
        }

        Object CopyOf(Object target)
        {
            GameObject tgo = target is GameObject g ? g : (target as Component)?.gameObject;
            if (tgo == null || cloneSource == null) return target;
            Transform mine = transform, theirs = cloneSource.transform;
            while (mine != null && theirs != null && !mine.name.EndsWith("(Clone)")) { mine = mine.parent; theirs = theirs.parent; }
            if (mine == null || theirs == null || !tgo.transform.IsChildOf(theirs)) return target;
            var path = new System.Collections.Generic.List<int>();
            for (Transform t = tgo.transform; t != theirs; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            foreach (int i in path) { if (i >= mine.childCount) return target; mine = mine.GetChild(i); }
            if (target is GameObject) return mine.gameObject;
            int k = Array.IndexOf(tgo.GetComponents<Component>(), (Component)target);
            var copies = mine.gameObject.GetComponents<Component>();
            return k >= 0 && k < copies.Length ? copies[k] : target;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return Own(ref m_OnClick); } set { Own(ref m_OnClick); m_OnClick = value; } }
        protected override void OwnEvents() { Fresh(ref m_OnClick); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get { return Own(ref m_OnValueChanged); } set { Own(ref m_OnValueChanged); m_OnValueChanged = value; } }
        protected override void OwnEvents() { Fresh(ref m_OnValueChanged); }

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                // This stub has no allowSwitchOff; the group acts as Unity's does with it false,
                // so turning off its only checked toggle turns that toggle back on and notifies
                // the group.
                if (m_IsOn || !m_Group.AnyTogglesOn()) { m_IsOn = true; m_Group.NotifyToggleOn(this, sendCallback); }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        Toggle[] Members() { return Object.FindObjectsOfType<Toggle>().Where(t => t.group == this).ToArray(); }
        public bool AnyTogglesOn() { return Members().Any(t => t.isOn); }
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in Members())
                if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        /// <summary>
        /// Unlike Unity's Slider, minValue, maxValue and wholeNumbers have no properties here, and
        /// setting value only clamps it, never rounds it or moves a handle.
        /// </summary>
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get { return Own(ref m_OnValueChanged); } set { Own(ref m_OnValueChanged); m_OnValueChanged = value; } }
        protected override void OwnEvents() { Fresh(ref m_OnValueChanged); }

        public virtual float value { get { return m_Value; } set { Set(value, true); } }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged { get { return Own(ref m_OnValueChanged); } set { Own(ref m_OnValueChanged); m_OnValueChanged = value; } }
        /// <summary>
        /// Nothing in this stub raises onEndEdit, where Unity raises it when editing ends; typing
        /// and caret handling are absent, so text changes only through the text property.
        /// </summary>
        public SubmitEvent onEndEdit { get { return Own(ref m_OnEndEdit); } set { Own(ref m_OnEndEdit); m_OnEndEdit = value; } }
        protected override void OwnEvents() { Fresh(ref m_OnValueChanged); Fresh(ref m_OnEndEdit); }

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public string text { get { return m_Text; } set { SetText(value, true); } }

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = value;
            if (m_Placeholder != null) m_Placeholder.enabled = value.Length == 0;
            if (sendCallback) onValueChanged.Invoke(value);
        }
    }

    /// <summary>
    /// Layout components here only hold their values: no layout is computed, so unlike Unity's
    /// layout system they never move or resize any RectTransform.
    /// </summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float m_AspectRatio = 1f;
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
    }

    public class ContentSizeFitter : UIBehaviour { }

    /// <summary>
    /// Only spacing exists; Unity's group also has padding, child alignment and the child control
    /// and expand settings.
    /// </summary>
    public class VerticalLayoutGroup : UIBehaviour
    {
        public float spacing;
    }
}
