using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 暗室のショップの商品一つ。
/// Item type 1 is bought with real money through the store, type 2 with gems from the lobby
/// server.
/// </summary>
public class RealMoneyItem : MonoBehaviour
{
    public Text Name;
    public Text Price;
    public Text Num;
    public Button Button;

    /// <summary>
    /// 商品の種類ごとの背景 (index = type - 1)
    /// </summary>
    [SerializeField]
    private Image bg;
    [SerializeField]
    private Sprite[] bgSprites;

    public int Id { get; set; }
    public int RmItemType { get; set; }
    public Unlight.Models.RealMoneyItem Item { get; set; }

    void Awake()
    {
        Button.onClick.AddListener(OnClick);
    }

    public void SetItemBg(int rmItemType)
    {
        if (rmItemType >= 1 && rmItemType <= bgSprites.Length)
        {
            bg.sprite = bgSprites[rmItemType - 1];
        }
    }

    public void SetInteractable(bool on)
    {
        Button.interactable = on;
    }

    public void OnClick()
    {
        Sound.PlaySe(Sound.SE.Button1);
        if (RmItemType == 2)
        {
            LobbyServer.Instance.CsBuyRealMoneyItem(Id);
        }
        else
        {
            DarkroomController.Instance.ULIAP.Purchase(Id);
        }
    }
}
