/*
 * Maps server error numbers to localized message text. InitializeLocalization builds the whole
 * table through ScriptLocalization and then swaps it into Messages. Get reads that table, and
 * Server.ScErrorNo uses it to add the message to its error log lines.
 */
using System.Collections.Generic;

using I2.Loc;

public static class ErrorMessages
{
    /// <summary>
    /// Stays null until InitializeLocalization assigns it. Each call to that method replaces it
    /// with a new dictionary.
    /// </summary>
    static Dictionary<int, string> Messages;

    /// <summary>
    /// Unknown numbers give an empty string, not an error. InitializeLocalization must run first,
    /// or Messages is null and ContainsKey throws.
    /// </summary>
    public static string Get(int no)
    {
        string message = string.Empty;
        if (Messages.ContainsKey(no))
        {
            message = Messages[no];
        }
        return message;
    }

    public static void InitializeLocalization()
    {
        // The keys run from 0 to 14, then 21 and 24. A number in the gaps, such as 15 or 22, has
        // no entry, so Get returns an empty string for it. Each Japanese text is passed to
        // ScriptLocalization.Get, and that call's result is what gets stored.
        var dic = new Dictionary<int, string>();

        dic.Add( 0, ScriptLocalization.Get("サーバが応答しません。しばらくしてからゲームを再起動してください"));
        dic.Add( 1, ScriptLocalization.Get("APが足りません"));
        dic.Add( 2, ScriptLocalization.Get("デッキに入れたカードが規定枚数に達していません。この状態のままデュエルで使用することはできません。保存しますか？"));
        dic.Add( 3, ScriptLocalization.Get("デッキ中のキャラクターが規定数に達していません。この状態のままデュエルで使用することはできません。保存しますか？"));
        dic.Add( 4, ScriptLocalization.Get("デッキの名前が長すぎます"));
        dic.Add( 5, ScriptLocalization.Get("最大デッキ数を超えています"));
        dic.Add( 6, ScriptLocalization.Get("デッキに入れたカードの枚数が規定数を超えています"));
        dic.Add( 7, ScriptLocalization.Get("デッキ中のキャラクター数が規定数を超えています"));
        dic.Add( 8, ScriptLocalization.Get("キャラクターが混在するサプライが存在しています"));
        dic.Add( 9, ScriptLocalization.Get("デッキ中に枚数の上限を超えているカードがあります"));
        dic.Add(10, ScriptLocalization.Get("デッキに所持していないカードが含まれています"));
        dic.Add(11, ScriptLocalization.Get("デッキの削除に失敗しました"));
        dic.Add(12, ScriptLocalization.Get("デッキエラー"));
        dic.Add(13, ScriptLocalization.Get("同期コードエラー"));
        dic.Add(14, ScriptLocalization.Get("多重ログインが検出されました。\nアプリを終了します"));
        dic.Add(21, ScriptLocalization.Get("前回のマッチが終了していません"));
        dic.Add(24, ScriptLocalization.Get("通信が切断されました"));

        // Messages is replaced in one assignment, and only after every entry has been added.
        Messages = dic;
    }
}
