// Stand-in for UnityEngine: the IMGUI text measure (GUIStyle.CalcSize), with a plain per-character width, and the
// clipboard (GUIUtility.systemCopyBuffer).
namespace UnityEngine
{
    /// <summary>The player's clipboard, held in the process (the stand-in has no system clipboard).</summary>
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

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
