// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): UILineRenderer keeps its points and its look; it draws nothing.
using UnityEngine.Host;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic, IHostDescribe
    {
        Vector2[] points = new Vector2[0];
        public Vector2[] Points { get => points; set { points = value; SetVerticesDirty(); } }
        public float LineThickness { get; set; } = 2f;
        public float Resolution { get; set; }
        public Sprite sprite { get; set; }
        string IHostDescribe.Describe() => $"[line: {points?.Length ?? 0} points]";
    }
}
