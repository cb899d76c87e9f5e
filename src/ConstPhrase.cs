using I2.Loc;
using Unlight.Models;

/// <summary>
/// 画面に出す定型文。
/// The Japanese source texts are the lookup keys into the localization sheet, as in
/// ErrorMessages; InitializeLocalization rebuilds them for the current language.
/// </summary>
public static partial class ConstPhrase
{
    public static string NetworkDisconnect;
    public static string NetworkNonConnect;
    /// <summary>
    /// {0}: メンテナンス終了予定時刻
    /// </summary>
    public static string MaintenanceInfo;
    /// <summary>
    /// {0}: 選択数, {1}: 最大数
    /// </summary>
    public static string SelectedCount;
    public static string ChoicesSelectTitle;
    public static string DiceColorSelectTitle;
    public static string CardSelectTitle;
    static string SelectExactly;
    static string SelectRange;

    /// <summary>
    /// The alerts shown before the first InitializeLocalization (the server list fetch) get the
    /// texts of the default language.
    /// </summary>
    static ConstPhrase()
    {
        InitializeLocalization();
    }

    public static void InitializeLocalization()
    {
        NetworkDisconnect = ScriptLocalization.Get("サーバーとの通信が切断されました");
        NetworkNonConnect = ScriptLocalization.Get("サーバーに接続できません。通信環境を確認してください");
        MaintenanceInfo = ScriptLocalization.Get("ただいまメンテナンス中です。\n終了予定：{0}");
        SelectedCount = ScriptLocalization.Get("{0}/{1}");
        ChoicesSelectTitle = ScriptLocalization.Get("選択してください");
        DiceColorSelectTitle = ScriptLocalization.Get("ダイスの色を選択してください");
        CardSelectTitle = ScriptLocalization.Get("カードを選択してください");
        SelectExactly = ScriptLocalization.Get("{0}\n{1}つ選んでください");
        SelectRange = ScriptLocalization.Get("{0}\n{1}～{2}つ選んでください");
    }

    /// <summary>
    /// The power's caption, then how many to pick: must to may, or exactly must when they agree.
    /// </summary>
    public static string GetSelectPhrase(int powerID, int may, int must)
    {
        string caption = Power.ID(powerID).Caption;
        if (may == must)
        {
            return string.Format(SelectExactly, caption, must);
        }
        return string.Format(SelectRange, caption, must, may);
    }
}
