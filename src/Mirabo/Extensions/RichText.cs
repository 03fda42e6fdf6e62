namespace Mirabo.Extensions
{
    /// <summary>
    /// Wraps text in the rich-text tags of Unity's console and UI text.
    /// </summary>
    public static class RichText
    {
        public static string Bold(string text)
        {
            return "<b>" + text + "</b>";
        }

        private static string Color(string text, string color)
        {
            return "<color=" + color + ">" + text + "</color>";
        }

        public static string Green(string text)
        {
            return Color(text, "green");
        }

        public static string DarkBlue(string text)
        {
            return Color(text, "darkblue");
        }
    }
}
