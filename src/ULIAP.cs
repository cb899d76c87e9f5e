using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 課金ストア。
/// Connects to the device's store when the shop opens; Loaded turns true once the store has listed
/// its products. A product's store id is the real-money item's id.
/// </summary>
public class ULIAP : MonoBehaviour
{
    private bool loaded;

    private Dictionary<string, Billing.Product> products = new Dictionary<string, Billing.Product>();

    public bool Loaded
    {
        get { return loaded; }
    }

    void Start()
    {
        Billing.Store.Connect(OnListed);
    }

    private void OnListed(Billing.Product[] list)
    {
        products.Clear();
        foreach (Billing.Product p in list)
        {
            products[p.Id] = p;
        }
        loaded = true;
    }

    /// <summary>
    /// The store's price text, e.g. "¥120"; "0" when the store does not sell the item.
    /// </summary>
    public string GetLocalizedPriceStr(int itemId)
    {
        Billing.Product p;
        if (!products.TryGetValue(itemId.ToString(), out p))
        {
            return "0";
        }
        return p.LocalizedPrice;
    }

    /// <summary>
    /// Buys a real-money item through the store. A paid purchase's receipt goes to the lobby
    /// server, which checks it and sends the gems; an unpaid one is only told to the player.
    /// </summary>
    public void Purchase(int itemId)
    {
        Billing.Store.Purchase(itemId.ToString(),
            receipt => LobbyServer.Instance.CsCheckRealMoneyItem(receipt),
            reason =>
            {
                Debugger.Log("ULIAP: purchase failed", reason);
                Alerter.Instance.Show(I2.Loc.ScriptLocalization.Get("購入できませんでした"), null);
            });
    }
}
