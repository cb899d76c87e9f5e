using UnityEngine;
using System.Collections;
using Unlight.Models;

/// <summary>
/// アバター登録画面。
/// Shows the avatar looks the lobby server offers and, once the avatar is created, waits for it
/// from the data server and goes on to the lobby.
/// </summary>
public class RegisterController : BaseController
{
    private static RegisterController instance;

    /// <summary>
    /// The part sets offered (each a comma-separated list of avatar part ids).
    /// </summary>
    private string[] partSets = new string[0];

    public static RegisterController Instance
    {
        get { return instance; }
    }

    public string[] PartSets
    {
        get { return partSets; }
    }

    void Awake()
    {
        instance = this;
    }

    new void Start()
    {
        base.Start();
        // The offer may have come before this screen existed; it waits on Player.
        if (Player.Instance.ResistrationInfo != null)
        {
            SetAvatarImage(Player.Instance.ResistrationInfo);
        }
    }

    public void SetAvatarImage(string[] partSets)
    {
        this.partSets = partSets;
    }

    /// <summary>
    /// The lobby server has created the avatar: the data server is told, answers with the new
    /// avatar, and the lobby follows.
    /// </summary>
    public void SuccessCreateAvatar()
    {
        DataServer.Instance.CsCreateAvatarSuccess();
        StartCoroutine(WaitAvatarReady());
    }

    IEnumerator WaitAvatarReady()
    {
        while (!Player.Instance.IsAvatarReady)
        {
            yield return 0;
        }
        MainController.Instance.SwitchState(MainController.SceneState.Lobby);
    }

    public void FailedCreateAvatar()
    {
        Alerter.Instance.Show(I2.Loc.ScriptLocalization.Get("アバターを作成できませんでした"), null);
    }
}
