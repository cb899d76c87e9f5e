using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remembers, per kind, which card ids the player has already seen (so a card drawn for the first
/// time can be marked new). The flags are kept in PlayerPrefs across launches.
/// </summary>
public class FlagManager
{
    public enum Kind
    {
        Card,
        DarkRoom,
    }

    private const string PREF_STR = "UnlightSC_FLAG_";

    private static FlagManager instance;

    private Dictionary<Kind, HashSet<int>> flags = new Dictionary<Kind, HashSet<int>>();

    public static FlagManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FlagManager();
                instance.Init();
            }
            return instance;
        }
    }

    /// <summary>
    /// (Re)reads every kind's flags from PlayerPrefs.
    /// </summary>
    public void Init()
    {
        flags.Clear();
        foreach (Kind kind in Enum.GetValues(typeof(Kind)))
        {
            HashSet<int> ids = new HashSet<int>();
            foreach (string s in PlayerPrefs.GetString(PREF_STR + kind, string.Empty).Split(','))
            {
                int id;
                if (int.TryParse(s, out id)) ids.Add(id);
            }
            flags[kind] = ids;
        }
    }

    /// <summary>
    /// Flags the ids and saves the kind's flags at once.
    /// </summary>
    public void SetFlag(int[] ids, Kind kind)
    {
        flags[kind].UnionWith(ids);
        PlayerPrefs.SetString(PREF_STR + kind, string.Join(",", flags[kind]));
        PlayerPrefs.Save();
    }

    public bool HasFlag(int id, Kind kind)
    {
        return flags[kind].Contains(id);
    }
}
