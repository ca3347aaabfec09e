// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer and CanvasScaler: values kept; the scaler computes the canvas scale from the screen.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private float m_ScaleFactor = 1f;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = Mathf.Max(0.0001f, value); }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable != value)
                {
                    m_Interactable = value;
                    NotifyChildren();
                }
            }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set
            {
                if (m_IgnoreParentGroups != value)
                {
                    m_IgnoreParentGroups = value;
                    NotifyChildren();
                }
            }
        }

        private void NotifyChildren()
        {
            foreach (UIBehaviour b in GetComponentsInChildren<UIBehaviour>(true))
            {
                b.CanvasGroupChanged();
            }
        }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public float GetAlpha() { return m_Color.a; }
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4
    }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    // Scales with the screen size: 2^lerp(log2(w/refW), log2(h/refH), matchWidthOrHeight), as Unity's ScaleWithScreenSize mode.
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField]
        protected float m_MatchWidthOrHeight;

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }

        /// <summary>
        /// Unity's CanvasScaler resets the canvas scale factor to 1 when it is disabled, but this
        /// stub has no OnDisable, so the last scale it computed stays on the canvas.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        protected virtual void Update()
        {
            Handle();
        }

        private void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || m_ReferenceResolution.x <= 0 || m_ReferenceResolution.y <= 0 || Screen.width <= 0 || Screen.height <= 0)
            {
                return;
            }
            float logWidth = Mathf.Log(Screen.width / m_ReferenceResolution.x, 2);
            float logHeight = Mathf.Log(Screen.height / m_ReferenceResolution.y, 2);
            canvas.scaleFactor = Mathf.Pow(2, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
        }
    }
}
