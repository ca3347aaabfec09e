// Stand-in for Unity UI's Selectable, Navigation, ColorBlock, Button and Slider: interactability through CanvasGroups, colour-tint states, explicit or nearest-in-direction navigation.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
        public Selectable selectOnUp { get { return m_SelectOnUp; } set { m_SelectOnUp = value; } }
        public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
        public Selectable selectOnLeft { get { return m_SelectOnLeft; } set { m_SelectOnLeft = value; } }
        public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }

        public static Navigation defaultNavigation
        {
            get
            {
                var n = new Navigation();
                n.m_Mode = Mode.Automatic;
                return n;
            }
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_PressedColor;
        [SerializeField] private Color m_DisabledColor;
        [SerializeField] private float m_ColorMultiplier;
        [SerializeField] private float m_FadeDuration;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
        public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                var c = new ColorBlock();
                c.m_NormalColor = new Color32(255, 255, 255, 255);
                c.m_HighlightedColor = new Color32(245, 245, 245, 255);
                c.m_PressedColor = new Color32(200, 200, 200, 255);
                c.m_DisabledColor = new Color32(200, 200, 200, 128);
                c.m_ColorMultiplier = 1f;
                c.m_FadeDuration = 0.1f;
                return c;
            }
        }
    }

    // Unity 5.x states: a selected object shows as Highlighted. No pointer here, so Pressed comes only from subclasses.
    public class Selectable : UIBehaviour, IMoveHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Disabled
        }

        private static readonly List<Selectable> s_List = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private bool m_Interactable = true;

        private bool m_HasSelection;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; EvaluateAndTransition(true); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                EvaluateAndTransition(false);
            }
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                return m_HasSelection ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        // Enabled CanvasGroups up the hierarchy (until one ignoring its parents) must all be interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            Transform t = transform;
            while (t != null)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                    {
                        return false;
                    }
                    if (g.ignoreParentGroups)
                    {
                        stop = true;
                    }
                }
                if (stop)
                {
                    break;
                }
                t = t.parent;
            }
            return true;
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_List.Add(this);
            m_HasSelection = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
            EvaluateAndTransition(true);
        }

        protected override void OnDisable()
        {
            s_List.Remove(this);
            m_HasSelection = false;
            // Unity's Selectable clears to plain white when it is disabled. This stub tints to
            // normalColor times colorMultiplier, which gives the same colour only with the default
            // colour block.
            DoStateTransition(SelectionState.Normal, true);
            base.OnDisable();
        }

        protected override void OnCanvasGroupChanged()
        {
            EvaluateAndTransition(true);
        }

        protected override void OnDidApplyAnimationProperties()
        {
            EvaluateAndTransition(true);
        }

        private void EvaluateAndTransition(bool instant)
        {
            if (!IsActive())
            {
                return;
            }
            DoStateTransition(currentSelectionState, instant);
        }

        // Colour tint of the target graphic, as Unity's default transition.
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // The tint is the only transition here. Unity's Selectable can also be set to no
            // transition, a sprite swap or animation triggers.
            if (m_TargetGraphic == null || !gameObject.activeInHierarchy)
            {
                return;
            }
            Color tint;
            switch (state)
            {
                case SelectionState.Highlighted: tint = m_Colors.highlightedColor; break;
                case SelectionState.Pressed: tint = m_Colors.pressedColor; break;
                case SelectionState.Disabled: tint = m_Colors.disabledColor; break;
                default: tint = m_Colors.normalColor; break;
            }
            m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_HasSelection = true;
            EvaluateAndTransition(false);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_HasSelection = false;
            EvaluateAndTransition(false);
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }

        private void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive())
            {
                eventData.selectedObject = sel.gameObject;
            }
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnLeft;
            }
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnRight;
            }
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnUp;
            }
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnDown;
            }
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
        }

        // Unity's scoring: from the point on this rect's edge in that direction, the best candidate maximises
        // dot(dir, offset) / |offset|^2 among active, interactable, navigable selectables ahead of it.
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
            float maxScore = float.NegativeInfinity;
            Selectable best = null;
            s_List.RemoveAll(s => s == null);
            foreach (Selectable sel in s_List)
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                RectTransform selRect = sel.transform as RectTransform;
                Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
                Vector3 offset = sel.transform.TransformPoint(selCenter) - pos;
                float dot = Vector3.Dot(dir, offset);
                if (dot <= 0)
                {
                    continue;
                }
                float score = dot / offset.sqrMagnitude;
                if (score > maxScore)
                {
                    maxScore = score;
                    best = sel;
                }
            }
            return best;
        }

        private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null)
            {
                return Vector3.zero;
            }
            if (dir != Vector2.zero)
            {
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            }
            Rect r = rect.rect;
            dir = r.center + Vector2.Scale(r.size, dir * 0.5f);
            return dir;
        }
    }

    public class Button : Selectable, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// After a submit, Unity's Button also shows the Pressed tint for one fade duration, and it
        /// implements OnPointerClick so clicks invoke onClick. Here a submit only invokes onClick,
        /// and pointer clicks never reach the button.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }

    // Horizontal, left to right: Left/Right change the value by a step under automatic navigation.
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); UpdateVisuals(); }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        private float stepSize
        {
            get { return m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
            UpdateVisuals();
        }

        private float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        private void Set(float input)
        {
            Set(input, true);
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = ClampValue(input);
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            UpdateVisuals();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(v);
            }
        }

        // The fill is an Image with fillAmount when Filled, else its rect's anchorMax.x follows the value.
        private void UpdateVisuals()
        {
            if (m_FillRect == null)
            {
                return;
            }
            // Unity's slider also stretches the fill over the full height (y anchors 0 and 1) and
            // places a handle rect. This stub keeps the fill's y anchors as they are and has no
            // handle.
            Image fillImage = m_FillRect.GetComponent<Image>();
            if (fillImage != null && fillImage.type == Image.Type.Filled)
            {
                fillImage.fillAmount = normalizedValue;
                return;
            }
            Vector2 anchorMax = m_FillRect.anchorMax;
            anchorMax.x = normalizedValue;
            m_FillRect.anchorMin = new Vector2(0f, m_FillRect.anchorMin.y);
            m_FillRect.anchorMax = anchorMax;
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            if (eventData.moveDir == MoveDirection.Left && FindSelectableOnLeft() == null)
            {
                Set(value - stepSize);
            }
            else if (eventData.moveDir == MoveDirection.Right && FindSelectableOnRight() == null)
            {
                Set(value + stepSize);
            }
            else
            {
                base.OnMove(eventData);
            }
        }

        public override Selectable FindSelectableOnLeft()
        {
            return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight();
        }
    }
}
