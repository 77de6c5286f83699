// Stand-in for TextMesh Pro (TMPro plug-in): the text components keep the string, colour, font,
// size and line spacing the game sets; renderedHeight is the line count times a line height
// taken from the font size. Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Asset : ScriptableObject { }

    public class TMP_FontAsset : TMP_Asset { }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] float m_fontSize = 36;
        [SerializeField] float m_lineSpacing;

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float lineSpacing { get { return m_lineSpacing; } set { m_lineSpacing = value; } }

        // World units: a line is a tenth of the font size, widened or narrowed by lineSpacing
        // (in hundredths of an em).
        public float renderedHeight
        {
            get { return m_text.Length == 0 ? 0 : m_text.Split('\n').Length * m_fontSize * 0.1f * (1 + m_lineSpacing / 100f); }
        }
    }

    public class TextMeshPro : TMP_Text { }
}
