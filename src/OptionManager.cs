using UnityEngine;
using I2.Loc;
using Unlight.Models;

/// <summary>
/// オプション画面の引き継ぎコード。
/// A new code is shown to the player, and the server is told once the player has noted it.
/// Entering a code from another device brings that account's name and password: they replace
/// this device's credentials and the game logs in again with them.
/// </summary>
public class OptionManager : MonoBehaviour
{
    /// <summary>
    /// The server has made a code for this account; OK confirms it to the server.
    /// </summary>
    public void TransitionCode(string code, string expireTime)
    {
        Alerter.Instance.Show(ScriptLocalization.Get("引き継ぎコード"),
            code + "\n" + string.Format(ScriptLocalization.Get("有効期限 {0}"), expireTime),
            Alerter.Buttons.OK,
            () => MainController.Instance.SaveTrasitionCodeOk(this, code),
            null);
    }

    /// <summary>
    /// The code was right: this device takes over that account.
    /// </summary>
    public void TransitionCodeOk(string pass, string name)
    {
        Player.Instance.SetData(name, pass);
        Player.Instance.SaveData();
        Alerter.Instance.Show(ScriptLocalization.Get("データを引き継ぎました"), MainController.Instance.GotoTitleFromError);
    }

    public void TransitionCodeFailed()
    {
        Alerter.Instance.Show(ScriptLocalization.Get("引き継ぎコードが正しくありません"), null);
    }
}
