using System.Collections.Generic;

/// <summary>
/// X positions for a row of items centred on 0.
/// </summary>
public static class AlignCenter
{
    /// <summary>
    /// count positions widthSpace apart, centred on 0: 3 items 0.6 apart give -0.6, 0, 0.6.
    /// </summary>
    public static List<float> GetXSet(float widthSpace, int count)
    {
        var xs = new List<float>(count);
        for (int i = 0; i < count; i++)
        {
            xs.Add((i - (count - 1) / 2f) * widthSpace);
        }
        return xs;
    }
}
