namespace TextColor.Extensions
{
    /// <summary>Rich-text colour and style tags for log strings.</summary>
    public static class StringColorExtensions
    {
        public static string Red(this string s) { return "<color=red>" + s + "</color>"; }
        public static string Green(this string s) { return "<color=green>" + s + "</color>"; }
        public static string Bold(this string s) { return "<b>" + s + "</b>"; }
    }
}
