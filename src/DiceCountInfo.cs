/*
 * Shows how many dice of each color are on the game table, with diceContInfos entry i standing for
 * color i+1. Start zeroes each entry and paints its text and icon with
 * ULConstant.Instance.ColorSet[i + 1]. UpdateDiceCount reads the counts from
 * Game.Instance.Table.CountColor, and the panel fades in and out through its CanvasGroup in 0.3 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Unlight.Models;

public class DiceCountInfo : MonoBehaviour
{

	[SerializeField]
	private DiceCount[] diceContInfos;  // 左、緑、右
	[SerializeField]
	private CanvasGroup canvasGroup;

	#region MonoBehaviour method
	void Start () {
		for (int i = 0; i < diceContInfos.Length; i++)
		{
			diceContInfos[i].UpdateCount(0);
			diceContInfos[i].Text.color = ULConstant.Instance.ColorSet[i + 1];
			diceContInfos[i].Dice.color = ULConstant.Instance.ColorSet[i + 1];
		}
	}
	#endregion // MonoBehaviour method

	#region public method
	public Tween GetShowTween()
	{
		return canvasGroup.DOFade(1f, 0.3f);
	}

	public Tween GetHideTween()
	{
		return canvasGroup.DOFade(0f, 0.3f);
	}

	public void ClearDiceCount()
	{
		for (int i = 0; i < diceContInfos.Length; i++)
		{
			diceContInfos[i].UpdateCount(0);
		}
	}

	public void UpdateDiceCount()
	{
		for (int i = 0; i < diceContInfos.Length; i++)
		{
			int numDice = 0;
			// Outside a running game, or with no table, each count is 0.
			if (Game.Instance != null && Game.Instance.Going && Game.Instance.Table != null)
			{
				numDice = Game.Instance.Table.CountColor(i + 1); // 1から始まるから1を足してる
			}
			diceContInfos[i].UpdateCount(numDice);
		}
	}
	#endregion // public method
}


[System.Serializable]
public class DiceCount
{
	[SerializeField]
	private GameObject dice;
	[SerializeField]
	public TMPro.TextMeshProUGUI Text;
	[SerializeField, Tooltip("ダイスイメージ")]
	public Image Dice;

	public void UpdateCount(int num)
	{
		Text.text = num.ToString();
		// A zero count hides the dice object and leaves only the text.
		dice.SetActive(num != 0);
	}
}
