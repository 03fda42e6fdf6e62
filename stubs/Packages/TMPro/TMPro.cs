// Stand-in for TextMesh Pro (TMPro): text that holds its rich text, parses its tags and links and lays its characters
// out in plain cells of its rect, so that a point can be matched to a link; it draws nothing.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly HashSet<string> Tags = new HashSet<string>
        {
            "b", "i", "u", "s", "color", "size", "link", "br", "alpha", "align", "font", "mark", "sup", "sub", "style",
            "lowercase", "uppercase", "smallcaps", "nobr", "cspace", "indent", "line-height", "margin", "voffset", "width",
        };

        string value = "";
        public virtual string text { get => value; set => this.value = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public bool richText { get; set; } = true;
        public bool enableWordWrapping { get; set; } = true;

        /// <summary>Parsed and laid out from the current text and rect each time it is read, as a mesh update would.</summary>
        public TMP_TextInfo textInfo => Layout();

        internal string VisibleText => Parse(out _);

        string Parse(out List<TMP_LinkInfo> links)
        {
            links = new List<TMP_LinkInfo>();
            var shown = new StringBuilder();
            var open = -1;
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                var close = c == '<' && richText ? value.IndexOf('>', i + 1) : -1;
                if (close > i + 1)
                {
                    var tag = value.Substring(i + 1, close - i - 1);
                    var name = tag.TrimStart('/').Split('=', ' ')[0].ToLowerInvariant();
                    if (Tags.Contains(name) || tag.StartsWith("#"))
                    {
                        if (name == "br") shown.Append('\n');
                        else if (name == "link" && !tag.StartsWith("/"))
                        {
                            var eq = tag.IndexOf('=');
                            links.Add(new TMP_LinkInfo { id = eq < 0 ? "" : tag.Substring(eq + 1).Trim().Trim('"', '\''), linkTextfirstCharacterIndex = shown.Length });
                            open = links.Count - 1;
                        }
                        else if (name == "link" && open >= 0)
                        {
                            var link = links[open];
                            link.linkTextLength = shown.Length - link.linkTextfirstCharacterIndex;
                            links[open] = link;
                            open = -1;
                        }
                        i = close;
                        continue;
                    }
                }
                shown.Append(c);
            }
            if (open >= 0)
            {
                var link = links[open];
                link.linkTextLength = shown.Length - link.linkTextfirstCharacterIndex;
                links[open] = link;
            }
            return shown.ToString();
        }

        TMP_TextInfo Layout()
        {
            var shown = Parse(out var links);
            var info = new TMP_TextInfo { characterCount = shown.Length, characterInfo = new TMP_CharacterInfo[shown.Length] };
            var area = rectTransform.rect;
            // Each character takes a fixed cell of 0.6 × fontSize by 1.2 × fontSize, where
            // TextMesh Pro uses the font's glyph metrics. At size 36 a cell is 21.6 by 43.2.
            float width = fontSize * 0.6f, height = fontSize * 1.2f, x = area.xMin;
            var line = 0;
            for (var i = 0; i < shown.Length; i++)
            {
                var c = shown[i];
                // This breaks the line at whatever character would overflow the rect, not at a
                // word boundary as TextMesh Pro does.
                if (c != '\n' && enableWordWrapping && x > area.xMin && x + width > area.xMax) { line++; x = area.xMin; }
                var top = area.yMax - line * height;
                info.characterInfo[i] = new TMP_CharacterInfo { character = c, lineNumber = line, bottomLeft = new Vector3(x, top - height), topRight = new Vector3(x + width, top) };
                if (c == '\n') { line++; x = area.xMin; }
                else x += width;
            }
            info.lineCount = shown.Length == 0 ? 0 : line + 1;
            for (var i = 0; i < links.Count; i++)
            {
                var link = links[i];
                link.textComponent = this;
                links[i] = link;
            }
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            return info;
        }
    }

    public class TextMeshProUGUI : TMP_Text, IHostDescribe
    {
        string IHostDescribe.Describe() => "\"" + VisibleText.Replace("\n", "\\n") + "\"";
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public int linkCount;
        public TMP_CharacterInfo[] characterInfo;
        public TMP_LinkInfo[] linkInfo;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int lineNumber;
        public Vector3 bottomLeft;
        public Vector3 topRight;
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string id;
        public string GetLinkID() => id ?? "";
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link whose characters hold the point (in the text's local space, as the canvas is overlay here), else -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null) return -1;
            var local = text.rectTransform.InverseTransformPoint(position);
            var info = text.textInfo;
            for (var l = 0; l < info.linkCount; l++)
            {
                var link = info.linkInfo[l];
                for (var i = link.linkTextfirstCharacterIndex; i < link.linkTextfirstCharacterIndex + link.linkTextLength; i++)
                {
                    var ch = info.characterInfo[i];
                    if (ch.character == '\n') continue;
                    if (local.x >= ch.bottomLeft.x && local.x < ch.topRight.x && local.y >= ch.bottomLeft.y && local.y < ch.topRight.y) return l;
                }
            }
            return -1;
        }
    }
}
