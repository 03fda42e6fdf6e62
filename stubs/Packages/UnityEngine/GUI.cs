// Stand-in for UnityEngine: the IMGUI text measure (GUIStyle.CalcSize), with a plain per-character width.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public Vector2 CalcSize(GUIContent content)
        {
            var size = fontSize > 0 ? fontSize : 14;
            return new Vector2((content?.text?.Length ?? 0) * size * 0.6f, size * 1.2f);
        }
    }
}
