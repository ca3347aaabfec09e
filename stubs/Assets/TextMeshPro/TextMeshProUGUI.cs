// Stand-in for TextMeshPro's TextMeshProUGUI: a UI graphic that keeps its text and font size and shows on the stand-in screen.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic, StandIn.IScreenText
    {
        [UnityEngine.SerializeField]
        private string m_text = "";
        [UnityEngine.SerializeField]
        private float m_fontSize = 36f;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        string StandIn.IScreenText.ScreenText
        {
            get { return m_text; }
        }
    }
}
