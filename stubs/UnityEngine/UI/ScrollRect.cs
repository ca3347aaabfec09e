// Stand-in for Unity UI's ScrollRect: the vertical normalized position moves a top-anchored content within its viewport (no inertia, no elasticity).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private RectTransform m_Viewport;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        private RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        // 1 shows the top of the content, 0 its bottom: content y offset = (1 - value) * (contentHeight - viewHeight).
        public float verticalNormalizedPosition
        {
            get
            {
                if (m_Content == null)
                {
                    return 0f;
                }
                float hidden = m_Content.rect.height - viewRect.rect.height;
                float y = m_Content.anchoredPosition.y;
                if (hidden <= 0f || Mathf.Approximately(hidden, 0f))
                {
                    return y < hidden ? 1f : 0f;
                }
                return 1f - y / hidden;
            }
            set
            {
                if (m_Content == null)
                {
                    return;
                }
                float hidden = m_Content.rect.height - viewRect.rect.height;
                Vector2 p = m_Content.anchoredPosition;
                // Only the anchored y is set, from (1 - value) times the hidden height, with no
                // anchor, pivot or bounds correction. Unity's ScrollRect works from the content
                // and view bounds, so it also places content that is not anchored at the top.
                p.y = (1f - value) * hidden;
                m_Content.anchoredPosition = p;
            }
        }
    }
}
