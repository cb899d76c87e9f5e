using System;

/// <summary>
/// The link (Android intent data) the app was opened with, e.g. "cardgame://open?promo=ABC".
/// </summary>
public static class AndroidDeepLink
{
    /// <summary>
    /// The value of key in the link's query ("ABC" for "promo" above); null when the app was not
    /// opened by a link or the link has no such key.
    /// </summary>
    public static string GetValueInString(string key)
    {
        string link = Device.LaunchIntent.Data;
        if (string.IsNullOrEmpty(link))
        {
            return null;
        }
        int q = link.IndexOf('?');
        if (q < 0)
        {
            return null;
        }
        string query = link.Substring(q + 1);
        int hash = query.IndexOf('#');
        if (hash >= 0)
        {
            query = query.Substring(0, hash);
        }
        foreach (string pair in query.Split('&'))
        {
            string[] kv = pair.Split(new[] { '=' }, 2);
            if (Uri.UnescapeDataString(kv[0].Replace('+', ' ')) == key)
            {
                return kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : string.Empty;
            }
        }
        return null;
    }
}
