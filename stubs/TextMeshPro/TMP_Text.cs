// Stand-in for TextMeshPro's TMPro.TMP_Text, TextMeshProUGUI and TextMeshPro: text components that
// keep their text and settings and raise TMPro_EventManager.TEXT_CHANGED_EVENT when the text changes.
// There is no font renderer: ForceMeshUpdate lays the characters out on a fixed grid (half an em
// wide, 1.2 ems a line) so that the text info, links and vertex colours the game reads exist.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [System.Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
        MidlineLeft = 8193, Midline = 8194, MidlineRight = 8196,
        CaplineLeft = 16385, Capline = 16386, CaplineRight = 16388
    }

    [System.Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    // A font asset with the grid metrics that TMP_Text lays text out on: a line is 1.2 points high.
    public class TMP_FontAsset : ScriptableObject
    {
        public UnityEngine.TextCore.FaceInfo faceInfo { get; set; } = new UnityEngine.TextCore.FaceInfo
        {
            pointSize = 1f, lineHeight = TMP_TextInfo.LineHeight
        };
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_fontMaterial;
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] float m_fontSizeMin = 18f;
        [SerializeField] float m_fontSizeMax = 72f;
        [SerializeField] bool m_enableAutoSizing;
        [SerializeField] FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] Vector4 m_margin;
        [SerializeField] int m_maxVisibleLines = 99999;
        TMP_TextInfo m_textInfo;

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= string.Empty;
                if (m_text == value) return;
                m_text = value;
                SetVerticesDirty();
                ForceMeshUpdate();
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public virtual Material fontMaterial { get => m_fontMaterial ??= new Material(Shader.Find("TextMeshPro/Distance Field")); set => m_fontMaterial = value; }
        public float fontSize { get => m_fontSize; set { m_fontSize = value; SetVerticesDirty(); } }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public virtual Vector4 margin { get => m_margin; set => m_margin = value; }
        public int maxVisibleLines { get => m_maxVisibleLines; set => m_maxVisibleLines = value; }

        // The text info of the last text change or ForceMeshUpdate; built on first read.
        public TMP_TextInfo textInfo
        {
            get
            {
                return m_textInfo ??= TMP_TextInfo.Build(m_text, m_fontSize, color);
            }
        }

        public virtual float preferredWidth
        {
            get
            {
                TMP_TextInfo info = TMP_TextInfo.Build(m_text, m_fontSize, color);
                return info.width + m_margin.x + m_margin.z;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                TMP_TextInfo info = TMP_TextInfo.Build(m_text, m_fontSize, color);
                return info.lineCount * m_fontSize * TMP_TextInfo.LineHeight + m_margin.y + m_margin.w;
            }
        }

        // Lays the text out again and, as TextMeshPro does after each regeneration, raises TEXT_CHANGED_EVENT.
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            m_textInfo = TMP_TextInfo.Build(m_text, m_fontSize, color);
            TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
        }

        // The host draws no text, so pushing the vertex data goes nowhere; the data stays in textInfo.
        public virtual void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
