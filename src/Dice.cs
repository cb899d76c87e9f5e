/*
 * Animates one die with DOTween and lets the player tap it. Each Get...Sequence method stores the
 * new Color, builds a Sequence and returns it. The Rotation table turns a color id into the X/Z
 * euler pair that shows that face. The roll sequences throw the die to a spot and wait a second.
 * They then move it to its end position while snapping its yaw to a multiple of 90 degrees.
 * Setting Tachable registers or unregisters the die with InputGestureManager, and a gesture
 * release then passes the die to SelectCallback.
 */
using System;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;

public class Dice : MonoBehaviour, IInputGesture
{
	#region SerializeField
	#endregion // SerializeField

	#region private
	/// <summary> ダイスの配置X座標リスト </summary>
	private List<float> diceXList;
	/// <summary> 着弾時に跳ねる高さ </summary>
	private readonly double JunpHeight;
	/// <summary> タッチ可能か </summary>
	private bool tachable;
	#endregion // private

	#region property
	/// <summary> ダイスの色 </summary>
	private int color = -1;
	public int Color
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}

	/// <summary> ダイスのインデックス </summary>
	private int index = -1;
	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}
	#endregion // property

	#region public
	/// <summary> ダイスの幅間隔 </summary>
	public float WidthSpace = 0.6f;

	/// <summary> ダイスの配置Y座標 </summary>
	public float Height = 5.0f;

	/// <summary> ダイスのZ座標 </summary>
	public float DistZPosition = -12f;

	/// <summary> ダイスが止まるまでの時間 </summary>
	private readonly double MoveTime = 0.5;

	/// <summary> ダイス移動時のスケール </summary>
	private readonly float Scale = 0.5f;

	/// <summary> ダイスカラー毎の角度 </summary>
	private readonly int[] Rotation = new int[] {
		0, 90,		// REST
		0, 0,		// BLACK
		90, 0,		// WHITE
		-90, 0,		// GOLD
		180, 0,		// BLUR
		0, -90		// BLUE
	};

	/// <summary> 着弾時の処理 </summary>
	public Action<Dice> SelectCallback { private get; set; }
	#endregion // public

	#region MonoBehaviour method
	#endregion // MonoBehaviour method

	#region public method
	/// <summary>
	/// 配置時のシーケンスを取得する
	/// </summary>
	public Sequence GetRollSequence(int color, int length, int i, int size)
	{
		Color = color;
		var seq = DOTween.Sequence();
		// diceXList[i] is used below as the final X of slot i, so i must be a valid index into the
		// list that AlignCenter.GetXSet returns for size.
		diceXList = AlignCenter.GetXSet(WidthSpace, size);

		// length%4 picks one of four columns 1.3 units apart, and length/4f (float division)
		// pushes Z back 1 unit per length. With Scale 0.5 and length 5, X is -0.85 plus jitter of
		// ±0.45, and Z is -15.5 plus jitter of ±1.
		seq.Append(transform.DOLocalMoveX((UnityEngine.Random.value - 0.5f) * Scale * 1.8f + (length % 4 - 1) * Scale * 2.6f - 0.85f, 0.1f).SetEase(Ease.Linear));
		seq.Join(transform.DOLocalMoveZ(-(UnityEngine.Random.value - 0.5f) * Scale * 4f - (length / 4f) * Scale * 8f - 10.5f, 0.1f).SetEase(Ease.Linear));
		seq.Join(transform.DOLocalMoveY(Height, 0.1f).SetEase(Ease.OutBounce));
		var roty = UnityEngine.Random.Range(0f, 360f);
		// Rotation holds an (X, Z) euler pair per color at indexes color*2 and color*2+1, so color
		// must be 0 to 5. Y is random.
		seq.Join(transform.DOLocalRotate(new Vector3(Rotation[color * 2], roty, Rotation[color * 2 + 1]), 0.1f, RotateMode.Fast));

		seq.AppendInterval(1.0f);
		seq.Append(transform.DOLocalMove(new Vector3(diceXList[i], Height, DistZPosition), 0.08f));

		// Adds a yaw correction between -45 and 45 that turns roty to the nearest multiple of 90.
		// For roty 170, -170%90 is -80, which is below -45, so the correction is +10 and the yaw
		// ends at 180. For roty 100 the correction is -10, ending at 90.
		var roty2 = -roty % 90;
		roty2 = roty2 < -45? roty2 + 90 : roty2;
		seq.Join(transform.DORotate(new Vector3(0f, roty2, 0f), 0.08f, RotateMode.WorldAxisAdd).SetEase(Ease.OutQuad));
		return seq;
	}

	/// <summary>
	/// 落下時のシーケンスを取得する
	/// </summary>
	/// <returns>The roll sequence.</returns>
	/// <param name="color">Color.</param>
	/// <param name="start">Start.</param>
	/// <param name="drop">Drop.</param>
	/// <param name="end">End.</param>
	public Sequence GetRollSequence(int color, Vector3 start, Vector3 drop, Vector3 end)
	{
		Color = color;
		var seq = DOTween.Sequence();

		//描画を一時的に切る。座標変更時にちらつかないように
		gameObject.SetActive(false);

		// ダイスを初期配置し、角度をランダム化
		transform.localPosition = start;
		// Mathf.Repeat(color + 3, 6) always gives a start face other than color; for example,
		// color 4 gives 7, which wraps to 1.
		SetFrontFaceColor((int)Mathf.Repeat(color + 3f, 6));
		// SetFrontFaceColor sets Color to that starting face; the die lands on color.
		Color = color;
		// Random angles of up to 3600 degrees per axis; only their value modulo 360 changes the
		// pose.
		transform.eulerAngles = new Vector3(UnityEngine.Random.value * 3600, UnityEngine.Random.value * 3600, UnityEngine.Random.value * 3600);
		//描画を再開
		gameObject.SetActive(true);

		seq.Append(transform.DOLocalMoveX(drop.x, 0.1f).SetEase(Ease.Linear));
		seq.Join(transform.DOLocalMoveZ(drop.z, 0.1f).SetEase(Ease.Linear));
		seq.Join(transform.DOLocalMoveY(drop.y, 0.1f).SetEase(Ease.OutBounce));
		var roty = UnityEngine.Random.Range(0f, 360f);
		seq.Join(transform.DOLocalRotate(new Vector3(Rotation[color * 2], roty, Rotation[color * 2 + 1]), 0.1f, RotateMode.Fast));

		seq.AppendInterval(1.0f);
		seq.Append(transform.DOLocalMove(end, 0.08f));

		var roty2 = -roty % 90;
		roty2 = roty2 < -45 ? roty2 + 90 : roty2;
		seq.Join(transform.DOLocalRotate(new Vector3(0f, roty2, 0f), 0.08f, RotateMode.WorldAxisAdd).SetEase(Ease.OutQuad));
		// After landing, the die tips -35 degrees around the world X axis in 0.03 s.
		seq.Append(transform.DOLocalRotate(new Vector3(-35, 0f, 0f), 0.03f, RotateMode.WorldAxisAdd).SetEase(Ease.OutQuad));
		return seq;
	}

	/// <summary>
	/// 色変更時のシーケンスを取得する (リロール用)
	/// </summary>
	public Sequence GetRerollColorSequence(int color, Vector3 start, Vector3 drop)
	{
		// The current local position becomes the landing point, so the die comes back to where it
		// sits now.
		var end = transform.localPosition;
		Color = color;
		var seq = DOTween.Sequence();

		seq.Append(transform.DOMoveY(transform.position.y + 2.0f, 0.09f)); // 浮かせる
		// The drop sequence is built inside this callback and is not appended to seq, so the
		// returned sequence ends after the 0.09 s lift.
		seq.AppendCallback(() => { GetRollSequence(color, start, drop, end); });
		return seq;
	}

	/// <summary>
	/// 色変更時のシーケンスを取得する (色変化用)
	/// </summary>
	public Sequence GetChangeColorSequence(int color)
	{
		Color = color;
		var seq = DOTween.Sequence();
		// Random.Range(1, 3) on ints yields 1 or 2, and the int cast snaps the yaw to a multiple
		// of 90. For example, y 90 gives 180 or 270.
		var roty = (int)(transform.localEulerAngles.y / 90 + UnityEngine.Random.Range(1, 3)) * 90;

		// The die hops 3 units above Height while turning, then drops back to Height in 0.07 s.
		seq.Append(transform.DOLocalMoveY(Height + 3.0f, 0.07f).SetEase(Ease.OutSine));
		seq.Join(transform.DOLocalRotate(new Vector3(Rotation[color * 2], roty, Rotation[color * 2 + 1]), 0.07f, RotateMode.Fast).SetEase(Ease.InOutBack));
		seq.Append(transform.DOLocalMoveY(Height, 0.07f).SetEase(Ease.InSine));
		return seq;
	}

	/// <summary>
	/// 角度から前面フェイスの色の取得
	/// </summary>
	public void SetFrontFaceColor(int color)
	{
		Color = color;
		// Y is reset to 0, so this sets the face but not the yaw.
		transform.localEulerAngles = new Vector3(Rotation[color * 2], 0, Rotation[color * 2 + 1]);
	}

	/// <summary>
	/// タップ可能設定
	/// </summary>
	/// <value><c>true</c> if tachable; otherwise, <c>false</c>.</value>
	public bool Tachable { 
		get{ return tachable; }
		set
		{
			tachable = value;
			// Registration happens only here. If InputGestureManager.Instance is null at that
			// moment, the die stays unregistered until Tachable is set again.
			CheckGesture();
		}
	}

	/// <summary>
	/// ジェスチャー登録
	/// </summary>
	private void CheckGesture()
	{
		if (InputGestureManager.Instance != null)
		{
			if (tachable)
			{
				InputGestureManager.Instance.RegisterGesture(this);
			}
			else
			{
				InputGestureManager.Instance.UnregisterGesture(this);
			}
		}
	}
    #endregion // public method

    #region IInputGesture
    public int Order { get { return 100; } }

    public bool IsGestureProcess(GestureInfo info)
    {
        return tachable;
    }

    public void OnGestureDown(GestureInfo info)
    {
    }

    public void OnGestureUp(GestureInfo info)
    {
		// Tachable is checked again so that a release is ignored once it is off. Nothing happens
		// when no SelectCallback is set.
		if (tachable && SelectCallback != null)
		{
			SelectCallback(this);
		}
    }

    public void OnGestureDrag(GestureInfo info)
    {
    }

    public void OnGestureFlick(GestureInfo info)
    {
    }

	GameObject IInputGesture.gameObject
	{
		get { return this.gameObject; }
	}
    #endregion IInputGesture
}
