using UnityEngine;
using Unlight.Models;

/// <summary>
/// ロビー画面。
/// Instance stays set after the lobby scene is unloaded: the shop (Darkroom) still asks it to
/// check the real-money purchases.
/// </summary>
public class LobbyController : BaseController
{
    private static LobbyController instance;

    public static LobbyController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 暗室へ
    /// </summary>
    public void OnButtonGoDarkroom()
    {
        Sound.PlaySe(Sound.SE.Button1);
        Player.Instance.OnRealMoneyShop();
        MainController.Instance.SwitchState(MainController.SceneState.Darkroom);
    }

    /// <summary>
    /// Asks the lobby server to settle real-money purchases it has not yet paid out.
    /// </summary>
    public void CheckRealMoneyItemAny()
    {
        LobbyServer.Instance.CsCheckRealMoneyItemAny();
    }

    /// <summary>
    /// Sends the promo code of the link the app was opened with to the lobby server.
    /// </summary>
    public void SendPromoCode()
    {
        UrlReceiver receiver = FindObjectOfType<UrlReceiver>();
        LobbyServer.Instance.CsSendPromoCode(receiver.PromoCode);
        receiver.CleanCode();
    }
}
