using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Unlight.Models;

/// <summary>
/// マスタデータのローダー
/// A component on the "MainController" object. It knows the client's own build version (from the
/// BuildInfo text it ships with), checks it against the version the server info asks for, and
/// loads the master-data tables that ship in Resources into the models.
/// Each table is a text asset: a header line of field names, then one row per line, fields
/// separated by tabs.
/// </summary>
public class ConstLoader : MonoBehaviour
{
    private Version buildVersion;
    private bool buildVerOK;
    private bool loaded;

    /// <summary>
    /// The client's build version, read from the first "major.minor[.revision]" in BuildInfo; null
    /// until Awake has run.
    /// </summary>
    public Version BuildVersion
    {
        get { return this.buildVersion; }
    }

    /// <summary>
    /// Result of the last BuildVersionCheck: false when this client is older than required.
    /// </summary>
    public bool BuildVerOK
    {
        get { return this.buildVerOK; }
    }

    /// <summary>
    /// True once LoadStart has filled every model.
    /// </summary>
    public bool Loaded
    {
        get { return this.loaded; }
    }

    void Awake()
    {
        TextAsset info = Resources.Load<TextAsset>("BuildInfo");
        Match m = info == null ? Match.Empty : Regex.Match(info.text, @"\d+\.\d+(\.\d+)?");
        if (!m.Success)
        {
            Debugger.LogRed("ConstLoader: no build version in BuildInfo");
            return;
        }
        buildVersion = new Version(m.Value);
    }

    /// <summary>
    /// Sets BuildVerOK: false when this build is older than major.minor.revision. The player is
    /// then told to update, and OK opens the store page.
    /// </summary>
    public IEnumerator BuildVersionCheck(int major, int minor, int revision)
    {
        Version client = new Version(buildVersion.Major, buildVersion.Minor, Math.Max(buildVersion.Build, 0));
        buildVerOK = client >= new Version(major, minor, revision);
        Debugger.Log("ConstLoader: build " + client + " required " + major + "." + minor + "." + revision + " ok " + buildVerOK);
        if (!buildVerOK && Alerter.Instance != null)
        {
            Alerter.Instance.Show(I2.Loc.ScriptLocalization.Get("新しいバージョンがあります。アップデートしてください"),
                () => Application.OpenURL(MainController.Instance.AppStoreURL));
        }
        yield break;
    }

    /// <summary>
    /// Loads every master-data table into its model (one table a frame), then sets Loaded.
    /// </summary>
    public IEnumerator LoadStart(int clientMajor, int clientMinor, int clientRevision, int binDataVersion, int lang)
    {
        loaded = false;
        Debugger.Log("ConstLoader: load master data for client " + clientMajor + "." + clientMinor + "." + clientRevision + " data " + binDataVersion + " lang " + lang);

        Unlight.Models.Card.InitData(ReadTable<CardParam>("cards"));
        yield return null;
        AvatarPart.InitData(ReadTable<AvatarPartParam>("avatar_parts"));
        yield return null;
        Power.InitData(ReadTable<PowerParam>("powers"));
        yield return null;
        Stage.InitData(ReadTable<StageParam>("stages"));
        yield return null;
        Talk.InitData(ReadTable<TalkParam>("talks"));
        yield return null;
        Notice.InitData(ReadTable<NoticeParam>("notices"));
        yield return null;
        Unlight.Models.RealMoneyItem.InitData(ReadTable<RealMoneyItemParam>("real_money_items"));

        loaded = true;
    }

    /// <summary>
    /// Reads a table into rows of T: each header name is a public field of T (int, string or
    /// bool; a bool is "1"/"0" or "true"/"false"; a missing cell is 0, false or empty). Blank lines
    /// are skipped; a missing table gives no rows.
    /// </summary>
    static T[] ReadTable<T>(string name) where T : new()
    {
        List<T> rows = new List<T>();
        TextAsset asset = Resources.Load<TextAsset>(name);
        if (asset == null)
        {
            Debugger.LogRed("ConstLoader: no table " + name);
            return rows.ToArray();
        }
        string[] lines = asset.text.Replace("\r", string.Empty).Split('\n');
        string[] header = lines[0].Split('\t');
        FieldInfo[] fields = Array.ConvertAll(header, h => typeof(T).GetField(h));
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length == 0) continue;
            string[] cells = lines[i].Split('\t');
            T row = new T();
            for (int j = 0; j < fields.Length; j++)
            {
                FieldInfo f = fields[j];
                string cell = j < cells.Length ? cells[j] : string.Empty;
                if (f == null) continue;
                if (f.FieldType == typeof(int)) f.SetValue(row, cell.Length == 0 ? 0 : int.Parse(cell));
                else if (f.FieldType == typeof(bool)) f.SetValue(row, cell == "1" || cell.ToLower() == "true");
                else f.SetValue(row, cell);
            }
            rows.Add(row);
        }
        return rows.ToArray();
    }
}
