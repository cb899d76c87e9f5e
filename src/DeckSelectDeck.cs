using System;
using UnityEngine;using UnityEngine.UI;
/// <summary>
/// デッキ選択画面のデッキ一つのクラス.
/// </summary>
public class DeckSelectDeck : MonoBehaviour
{
	#region SerializeField
	/// <summary> 既存デッキのオブジェクト </summary>
	[SerializeField]private GameObject ExistDeck;

	/// <summary> 新規デッキのオブジェクト </summary>
	[SerializeField]private GameObject NewDeck;

	/// <summary> ボタン </summary>
	[SerializeField]private Button DeckButton;

	/// <summary> キャラ画像 </summary>
	[SerializeField]private Image[] CharaImgs;

	/// <summary> デッキ名 </summary>
	[SerializeField]private Text DeckName;
	#endregion // SerializeField

	#region private
	/// <summary> キャラクター画像のファイル名e </summary>
	public string[] CharaImgNames;
	/// <summary> インデックス </summary>
	private int idx = -1;
	/// <summary> デッキインベントリID </summary>
	private int deckInvID;
	/// <summary> 選択時のコールバック </summary>
	private Action<int> selectCallBack = null;
	#endregion // private

	#region property
	#endregion // property

	#region public
	/// <summary>
	/// 新規デッキのセットアップ
	/// </summary>
	public void SetNewDeck(Action<int> callBack)
	{
		// Button is interactable only when a callback is given, so OnSelectDeck is never clicked
		// with a null callback.
		selectCallBack = callBack;
		// デッキの作成は無制限なので押せる
		this.DeckButton.interactable = selectCallBack != null;
		this.NewDeck.SetActive(true);
		this.ExistDeck.SetActive(false);
		// The whole entry is activated last, after its content is set.
		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// 既存デッキのセットアップ
	/// </summary>
	public void SetDeck(int idx, int deckInvID, string deckName, string[] charaImgNames, Action<int> callBack)
	{
		this.idx = idx;
		this.deckInvID = deckInvID;
		this.DeckName.text = deckName;
		this.CharaImgNames = charaImgNames;
		// Loops over the given names, so CharaImgs needs at least that many entries. Images past
		// that count keep their previous state.
		for (int i = 0; i < charaImgNames.Length; i++)
		{
			var sprite = SpriteManager.Instance.GetSprite(charaImgNames[i]);
			// スプライトが取得できていれば
			var isEnable = sprite != null;
			// A missing sprite only disables the image. The old sprite stays assigned but is
			// hidden.
			this.CharaImgs[i].enabled = isEnable;
			if (isEnable)
			{
				this.CharaImgs[i].sprite = sprite;
				// Sized after assignment so the image takes the new sprite's dimensions.
				this.CharaImgs[i].SetNativeSize();
			}
		}

		selectCallBack = callBack;
		// デッキの作成は無制限なので押せる
		this.DeckButton.interactable = selectCallBack != null;
		this.ExistDeck.SetActive(true);
		this.NewDeck.SetActive(false);
		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// デッキ選択ボタン
	/// </summary>
	public void OnSelectDeck()
	{
		Debugger.LogBlue("idx=", idx);
		// For a new-deck entry idx is whatever SetDeck last set, -1 if it never ran.
		selectCallBack(idx);
	}
	#endregion // public
}
