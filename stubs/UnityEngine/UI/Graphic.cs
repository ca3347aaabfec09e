// Stand-in for Unity UI's Graphic, MaskableGraphic, Image, Text and RawImage: values kept; cross-fades tween the CanvasRenderer colour over time.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        private Coroutine m_Tween;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer cr = GetComponent<CanvasRenderer>();
                return cr != null ? cr : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // Unity returns early and stops any running tween when the renderer already has the
            // target colour. This stub starts a tween to that same colour instead.
            Color from = canvasRenderer.GetColor();
            if (!useAlpha)
            {
                targetColor.a = from.a;
            }
            StartTween(from, targetColor, duration, ignoreTimeScale);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color from = canvasRenderer.GetColor();
            Color to = from;
            to.a = alpha;
            StartTween(from, to, duration, ignoreTimeScale);
        }

        // A zero duration or an inactive object applies the colour at once, as Unity's tween runner does.
        private void StartTween(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            if (m_Tween != null)
            {
                StopCoroutine(m_Tween);
                m_Tween = null;
            }
            if (duration <= 0f || !isActiveAndEnabled)
            {
                canvasRenderer.SetColor(to);
                return;
            }
            m_Tween = StartCoroutine(Tween(from, to, duration, ignoreTimeScale));
        }

        private IEnumerator Tween(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            m_Tween = null;
        }

        protected override void OnDisable()
        {
            m_Tween = null;
            base.OnDisable();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Type m_Type = Type.Simple;
        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Text : MaskableGraphic, StandIn.IScreenText
    {
        [SerializeField]
        protected string m_Text = "";
        [SerializeField]
        private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        string StandIn.IScreenText.ScreenText
        {
            get { return m_Text; }
        }
    }
}
