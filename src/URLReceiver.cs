/*
 * Reads the "promo" value from the Android deep link at start and on every resume. When the
 * player's avatar is ready and the lobby is shown, the lobby controller is told to send the promo
 * code.
 */
using System;
using Unlight.Models;
using UnityEngine;

[Serializable]
class ULResponse {
    public string order_id;
    public string[] order_id_set;
    public string response_code;
    public ULResponse(string orderId, string[] orderIdSet, string responseCode) { order_id = orderId; order_id_set = orderIdSet; response_code = responseCode; }
}

public class UrlReceiver : MonoBehaviour {

    string loadUrl = string.Empty;
    public string LoadUrl { get { return loadUrl; } }

    string promoCode = string.Empty;
    public string PromoCode { get { return promoCode; } }

    public void CleanCode()
    {
        loadUrl = string.Empty;
        promoCode = string.Empty;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            GetValue();
        }
    }

    // Use this for initialization
    void Start () {
        GetValue();
	}

    void GetValue()
    {
        // Null and the literal text "null" are both treated as no code. The value stays in
        // promoCode, readable through PromoCode, until CleanCode empties it.
        promoCode = AndroidDeepLink.GetValueInString("promo");

        if (promoCode != null && promoCode != "null" && Player.Instance.IsAvatarReady && MainController.Instance.IsLobby())
        {
            LobbyController.Instance.SendPromoCode();
        }
    }
}
