using UnityEngine;

/// <summary>
/// Codes shared with the server. Changing a value breaks the protocol agreement.
/// </summary>
public class GSConst {
	//サーバー状態
	public const int ServerStateOk = 0;
	//公開不許可	・ダウン(復旧までログインさせないで下さい。)
	public const int ServerStateDown = 1;
	//公開不許可	・終了(今後起動してこないのでログインさせる前にクライアントを切って下さい)
	public const int ServerStateExit = 2;
	
	//サーバータイプの定義
	//認証サーバ
	public const int ServerTypeAuth = 0;
	//ロビーサーバ
	public const int ServerTypeLobby = 1;
	//データサーバ
	public const int ServerTypeData = 2;
	
	//登録結果
	public const int RegisterOk = 0;
	/// <summary>
	/// ScRegisterResult checks only RegisterOk, so any other value counts as failure.
	/// </summary>
	public const int RegisterFail = 1;
		
	//パーツの種類
	//中央部
	public const int PartKindFrame = 0;
	//ボディ
	public const int PartKindBody = 1;
	//エンジン
	public const int PartKindEngine = 2;
	//サスペンション
	public const int PartKindSuspension = 3;
	//エクステリア
	public const int PartKindOuter = 4;
	//タイヤ
	public const int PartKindTyre = 5;
	//トランスミッション
	public const int PartKindTransmission = 6;	
	//燃料タンク
	public const int PartKindGasoline = 7;
	//ブレーキ
	public const int PartKindBrake = 8;
	//チャージャー
	public const int PartKindCharger = 9;
	//マフラー
	public const int PartKindMuffler = 10;
	//ホイール
	public const int PartKindWheel = 11;
	//スペシャルパーツ
	public const int PartKindSpecial = 12;
	
	//エラーコード定義
	//アカウントロック
	public const int ErrorLockAcount = 0;
	//ダブルログイン
	public const int ErrorDoubleLogin = 1;
	//接続情報がみつからない
	public const int ErrorServerInfo = 2;
	//アバター登録失敗
	public const int ErrorAvatarRegisterFail = 3;
}
