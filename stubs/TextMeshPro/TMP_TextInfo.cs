// Stand-in for TextMeshPro's TMPro.TMP_TextInfo and its character, line, link and mesh records,
// with TMP_TextUtilities: built from the text on a fixed grid (see TMP_Text), rich-text tags
// left out of the characters and <link> ranges recorded.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public int materialReferenceIndex;
        public int vertexIndex;
        public bool isVisible;
        public Vector3 bottomLeft, topLeft, topRight, bottomRight;
    }

    public struct TMP_LineInfo
    {
        public float ascender;
        public float descender;
    }

    public struct TMP_LinkInfo
    {
        internal string linkId;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        public string GetLinkID() => linkId;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        internal const float Advance = 0.5f, LineHeight = 1.2f;
        static readonly Regex s_Tag = new Regex(@"<(/?)(\w+)(?:=""?([^"">]*)""?)?[^>]*>");

        public int characterCount;
        public int lineCount;
        public int linkCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
        internal float width;

        // Characters left to right from the top-left corner, a new line at each '\n'; each visible
        // character gets a quad of four vertices in the text's colour.
        internal static TMP_TextInfo Build(string text, float fontSize, Color32 color)
        {
            var info = new TMP_TextInfo();
            var chars = new List<TMP_CharacterInfo>();
            var links = new List<TMP_LinkInfo>();
            var lines = new List<TMP_LineInfo>();
            var vertices = new List<Vector3>();
            float advance = fontSize * Advance, lineHeight = fontSize * LineHeight;
            int line = 0, column = 0, lineStart = 0, openLink = -1;

            void EndLine()
            {
                float top = -line * lineHeight;
                lines.Add(new TMP_LineInfo
                {
                    ascender = top, descender = top - lineHeight
                });
            }

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '<')
                {
                    Match tag = s_Tag.Match(text, i);
                    if (tag.Success && tag.Index == i)
                    {
                        if (tag.Groups[2].Value == "link")
                        {
                            if (tag.Groups[1].Value == "") { links.Add(new TMP_LinkInfo { linkId = tag.Groups[3].Value, linkTextfirstCharacterIndex = chars.Count }); openLink = links.Count - 1; }
                            else if (openLink >= 0) { TMP_LinkInfo l = links[openLink]; l.linkTextLength = chars.Count - l.linkTextfirstCharacterIndex; links[openLink] = l; openLink = -1; }
                        }
                        i += tag.Length - 1;
                        continue;
                    }
                }

                char c = text[i];
                float x = column * advance, y = -line * lineHeight;
                var ci = new TMP_CharacterInfo
                {
                    isVisible = !char.IsWhiteSpace(c),
                    bottomLeft = new Vector3(x, y - lineHeight), topLeft = new Vector3(x, y),
                    topRight = new Vector3(x + advance, y), bottomRight = new Vector3(x + advance, y - lineHeight)
                };
                if (ci.isVisible)
                {
                    ci.vertexIndex = vertices.Count;
                    vertices.Add(ci.bottomLeft); vertices.Add(ci.topLeft); vertices.Add(ci.topRight); vertices.Add(ci.bottomRight);
                }
                chars.Add(ci);
                if (c == '\n')
                {
                    EndLine();
                    line++; column = 0; lineStart = chars.Count;
                }
                else
                {
                    column++;
                    info.width = Mathf.Max(info.width, column * advance);
                }
            }
            if (openLink >= 0) { TMP_LinkInfo l = links[openLink]; l.linkTextLength = chars.Count - l.linkTextfirstCharacterIndex; links[openLink] = l; }
            if (chars.Count > lineStart || lines.Count == 0) EndLine();

            var colors = new Color32[vertices.Count];
            for (int v = 0; v < colors.Length; v++) colors[v] = color;
            info.characterInfo = chars.ToArray();
            info.characterCount = chars.Count;
            info.lineInfo = lines.ToArray();
            info.lineCount = text.Length == 0 ? 0 : lines.Count;
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            info.meshInfo = new[] { new TMP_MeshInfo { vertices = vertices.ToArray(), colors32 = colors } };
            return info;
        }
    }

    public static class TMP_TextUtilities
    {
        // The link whose characters' quads contain the screen point, or -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            RectTransform rt = text.rectTransform;
            if (rt == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, position, camera, out Vector2 local)) return -1;
            Rect r = rt.rect;
            Vector2 p = new Vector2(local.x - r.xMin - text.margin.x, local.y - r.yMax + text.margin.y);
            TMP_TextInfo info = text.textInfo;
            for (int l = 0; l < info.linkCount; l++)
            {
                TMP_LinkInfo link = info.linkInfo[l];
                for (int i = link.linkTextfirstCharacterIndex; i < link.linkTextfirstCharacterIndex + link.linkTextLength && i < info.characterCount; i++)
                {
                    TMP_CharacterInfo c = info.characterInfo[i];
                    if (p.x >= c.bottomLeft.x && p.x <= c.topRight.x && p.y >= c.bottomLeft.y && p.y <= c.topRight.y) return l;
                }
            }
            return -1;
        }
    }

    // TextMeshPro's event hub: TEXT_CHANGED_EVENT runs its listeners with the text object that changed.
    public static class TMPro_EventManager
    {
        public static readonly FastAction<Object> TEXT_CHANGED_EVENT = new FastAction<Object>();
    }

    public class FastAction<A>
    {
        readonly List<System.Action<A>> m_Delegates = new List<System.Action<A>>();
        public void Add(System.Action<A> rhs) { if (!m_Delegates.Contains(rhs)) m_Delegates.Add(rhs); }
        public void Remove(System.Action<A> rhs) => m_Delegates.Remove(rhs);
        public void Call(A a) { foreach (System.Action<A> d in m_Delegates.ToArray()) d(a); }
    }
}
