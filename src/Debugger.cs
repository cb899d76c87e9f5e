using UnityEngine;

/// <summary>
/// Logging helper: joins its arguments with commas (null shows as "null") and writes them through
/// Debug.Log, coloured with rich-text tags.
/// </summary>
public static class Debugger
{
    public static void Log(params object[] args) { Write(null, args); }
    public static void LogRed(params object[] args) { Write("red", args); }
    public static void LogYellow(params object[] args) { Write("yellow", args); }
    public static void LogGreen(params object[] args) { Write("green", args); }
    public static void LogBlue(params object[] args) { Write("blue", args); }
    public static void LogAlert(params object[] args) { Write("magenta", args); }

    static void Write(string color, object[] args)
    {
        string text = args == null ? "null" : string.Join(",", System.Array.ConvertAll(args, o => o == null ? "null" : o.ToString()));
        Debug.Log(color == null ? text : "<color=" + color + ">" + text + "</color>");
    }
}
