// Stand-in for Unity's RectTransform: anchors, pivot and sizeDelta give the rect from the parent rect; anchoredPosition maps onto localPosition.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        private Rect parentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                // With no RectTransform parent, the rect is measured against an empty rect, so a
                // root canvas is only its sizeDelta (100 by 100 by default). In Unity a
                // screen-space canvas root is sized from the screen.
                return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        // size = sizeDelta + parent size * (anchorMax - anchorMin), placed around the pivot.
        public Rect rect
        {
            get
            {
                Rect pr = parentRect;
                float w = m_SizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x);
                float h = m_SizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y);
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        // The pivot's offset from its anchor reference point in the parent rect.
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 lp = localPosition;
                return new Vector2(lp.x, lp.y) - AnchorReference();
            }
            set
            {
                Vector2 p = AnchorReference() + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        private Vector2 AnchorReference()
        {
            Rect pr = parentRect;
            return new Vector2(
                pr.xMin + pr.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                pr.yMin + pr.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = parentRect;
            Vector2 sd = m_SizeDelta;
            if (axis == Axis.Horizontal)
            {
                sd.x = size - pr.width * (m_AnchorMax.x - m_AnchorMin.x);
            }
            else
            {
                sd.y = size - pr.height * (m_AnchorMax.y - m_AnchorMin.y);
            }
            m_SizeDelta = sd;
        }
    }
}
