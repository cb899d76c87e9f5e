/*
 * Keeps the one client-side player record: login state, session key, language choice, version
 * info, notices and items. The constructor picks a default language from the system language, then
 * `LoadData` reads the saved name and password file, and then any stored language preference
 * overrides the default. When no file exists, `CreateData` makes a random name and password and
 * `SaveData` writes them at once. The file layout is a 2-byte big-endian length, the name bytes,
 * another 2-byte big-endian length and the password bytes. `ServerIndex` maps the name onto a
 * server slot. Server replies fill the notice and item lists through `SetNotices` and `SetItemns`.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Unlight.Network;	//UTF8
using DG.Tweening;

namespace Unlight.Models
{
	/// <summary>
	/// プレイヤークラス
	/// </summary>
	public class Player : BaseModel
	{
		//アプリソルト
		private const string appSalt = "APP_SALT_PLACEHOLDER";
		/// <summary>
		/// 言語変更でと言語設定を保存するプリファレンスキー文字列
		/// </summary>
		private const string LANG_PREF_STR = "UnlightSC_LANG";
		
		//唯一のインスタンス変数
		private static Player mInstance;
		
		/// <summary>
		/// ユーザID
		/// </summary>
		private int uid;
		/// <summary>
		/// セッションキー(文字列)
		/// </summary>
		private string sessionKey;
		/// <summary>
		/// プレイヤーネーム
		/// </summary>
		private string name = string.Empty;
		/// <summary>
		/// パスワード
		/// </summary>
		private string password = string.Empty;
		/// <summary>
		/// ks ファイル名
		/// </summary>
		private string fileName = "/ulcod.data";
		
		/// <summary>
		/// PlayerPrefsで設定を保存するためのフルパス
		/// </summary>
		private string configFileName = "/config.data";

		/// <summary>
		/// 基本情報
		/// </summary>
		private Avatar avatar;
		
		/// <summary>
		/// プレイヤーのステータス
		/// </summary>
		private PlayerState state = PlayerState.Registered;

		/// <summary>
		/// 選んでいるスターターデッキ
		/// </summary>
		private int starterDeck;
		
		/// <summary>
		/// 言語設定
		/// </summary>
		private int lang;
		
		/// <summary>
		/// Stored and returned by `MatchRoomID` with no other use in this class.
		/// </summary>
		private int matchRoomID;

		/// <summary>
		/// Held by reference: the setter stores the caller's array, and the getter returns that
		/// same array.
		/// </summary>
		private int[] currentSupplyCharaIDs;


		/// <summary>
		/// クライアントメジャーバージョン
		/// </summary>
		private int clientMajorVersion;
		/// <summary>
		/// クライアントマイナーバージョン
		/// </summary>
		private int clientMinorVersion;
		/// <summary>
		/// クライアントリビジョンバージョン
		/// </summary>
		private int clientRevisionVersion;
		/// <summary>
		/// DATAアセットのバージョン
		/// </summary>
		private int binDataVersion;

		/// <summary>
		/// バージョン情報をとったか
		/// </summary>
		private bool isVersionInfoGot;


		/// <summary>
		/// 現金ショップか
		/// </summary>
		private bool isRealMoneyShop;

		/// <summary>
		/// Set only by `SetState(PlayerState.AvatarReady)` and cleared only by `Restart`, so it
		/// stays true after a later `SetState` to another state.
		/// </summary>
		private bool isAvatarReady;

		/// <summary>
		/// ニュースの通知
		/// </summary>
		private List<NoticeInventory> newsNotices = new List<NoticeInventory>();

		/// <summary>
		/// プレゼントの通知
		/// </summary>
		private List<NoticeInventory> presentNotices = new List<NoticeInventory>();

		/// <summary>
		/// アイテム
		/// </summary>
		private List<Item> items = new List<Item>();


		/// <summary>
		/// 登録完了時のレスポンスデータ
		/// </summary> 
		public string[] ResistrationInfo;

		/// <summary>
		/// Runs on first access to `Instance` and on each `ReLoad`, and it reads disk and
		/// PlayerPrefs every time.
		/// </summary>
		public Player()
		{
			// Gives the default language: Japanese and any unlisted language give 0, and
			// Traditional Chinese gives 1.
			switch (Application.systemLanguage)
			{
				case SystemLanguage.Japanese:
					lang = 0;
					break;
				case SystemLanguage.ChineseTraditional:
					lang = 1;
					break;
				default:
					lang = 0;
					break;
			}
			// This may set `state` to NonRegistered when no file exists; otherwise `state` keeps
			// its initial Registered value.
			LoadData();
			// Comes after the system-language default so that a saved choice from `SetLangInt`
			// wins over it.
			GetLangInt();
		}

		public int StarterDeck
		{
			get { return this.starterDeck; }
			set { starterDeck = value; }
		}


		public int MatchRoomID
		{
			get { return this.matchRoomID; }
			set { matchRoomID = value; }
		}

		public int[] CurrentSupplyCharaIDs
		{
			get { return this.currentSupplyCharaIDs;}
			set { this.currentSupplyCharaIDs = value; }
		}



		public int Lang
		{
			get { return this.lang; }
			set { this.lang = value; }
		}

		public int ClientMajorVersion
		{
			get { return this.clientMajorVersion; }
		}

		public int ClientMinorVersion
		{
			get { return this.clientMinorVersion; }
		}

		public int ClientRevisionVersion
		{
			get { return this.clientRevisionVersion; }
		}

		public int BinDataVersion
		{
			get { return this.binDataVersion; }
		}

		public bool IsVersionInfoGot
		{
			get { return this.isVersionInfoGot; }
		}

		public bool IsRealMoneyShop
		{
			get { return this.isRealMoneyShop; }
		}

		/// <summary>
		/// Until this runs, the four version getters return 0 and `IsVersionInfoGot` is false.
		/// </summary>
		public void SetVersionInfo(int clientMajorVersion, int clientMinorVersion, int clientRevisionVersion, int binDataVersion)
		{
			this.clientMajorVersion = clientMajorVersion;
			this.clientMinorVersion = clientMinorVersion;
			this.clientRevisionVersion = clientRevisionVersion;
			this.binDataVersion = binDataVersion;
			this.isVersionInfoGot = true;
		}

		public Avatar Avatar
		{
			get { return this.avatar; }
			set { this.avatar = value; }
		}


		/// <summary>
		/// The index must be below `NewsNoticeCount`, or the list throws
		/// `ArgumentOutOfRangeException`.
		/// </summary>
		public NoticeInventory GetNewsNotice(int index)
		{
			return this.newsNotices[index];
		}

		public NoticeInventory GetPresentNotice(int index)
		{
			return this.presentNotices[index];
		}

		public int NewsNoticeCount
		{
			get { return this.newsNotices.Count; }
		}

		public int PresentNoticeCount
		{
			get { return this.presentNotices.Count; }
		}


		public Item GetItem(int index)
		{
			return this.items[index];
		}

		public int ItemCount
		{
			get { return this.items.Count; }
		}

		/// <summary>
		/// プレイヤーのインスタンス
		/// </summary>
		public static Player Instance
		{
			get
			{
				// Created lazily on first use, with no locking.
				if (mInstance == null){
					mInstance = new Player();
				}
				return mInstance;
			}
		}

		/// <summary>
		/// Replaces the shared instance with a fresh one that re-reads the file and the language
		/// preference; callers that already hold the old instance keep it.
		/// </summary>
		public static void ReLoad(){
			mInstance =  new Player();
		}

		/// <summary>
		/// Saves at once, so the choice survives a restart and is picked up by `GetLangInt` in the
		/// next constructor.
		/// </summary>
		public void SetLangInt(int langNum)
		{
			PlayerPrefs.SetInt(LANG_PREF_STR, langNum);
			PlayerPrefs.Save();
			this.lang = langNum;
		}

		/// <summary>
		/// Leaves `lang` unchanged when no preference has been saved.
		/// </summary>
		public void GetLangInt(){
			if (PlayerPrefs.HasKey(LANG_PREF_STR))
			{
				lang = PlayerPrefs.GetInt(LANG_PREF_STR, 0);
				
			}
		}

		/// <summary>
		/// プレイヤーのログアウト
		/// </summary>
		public void Restart()
		{
			// Logs out only: name and password stay in memory and on disk, so a later login can
			// reuse them.
			sessionKey = null;
			this.uid = 0;
			this.isAvatarReady = false;
			this.state = PlayerState.Registered;
		}

		/// <summary>
		/// プレイヤーネームとプレイヤーパスワードを設定する
		/// </summary>
		/// <param name="n">プレイヤーネーム</param>
		/// <param name="p">プレイヤーパス</param>
		public void SetData(string n, string p)
		{
			this.name = n;
			this.password = p;	
		}

		/// <summary>
		/// ログインに成功したとき
		/// </summary>
		/// <param name="i">i</param>
		/// <param name="key">key</param>
		public void LoginSuccess(int i, string key)
		{
			sessionKey = key;
			this.uid = i;
			this.state = PlayerState.Login;
		}
		/// <summary>
		/// プレイヤーの状態を取得
		/// </summary>
		/// <returns>PlayerState</returns>
		public PlayerState GetState(){return this.state;}
		/// <summary>
		/// プレイヤーの状態を設定する
		/// </summary>
		/// <param name="s">PlayerState</param>
		public void SetState(PlayerState s)
		{
			// The flag is set before the state changes, and it is never cleared here.
			if (s == PlayerState.AvatarReady) isAvatarReady = true;
			this.state = s;
		}
		
		/// <summary>
		/// プレイヤーパスワードを返す
		/// </summary>
		/// <value>プレイヤーパスワード</value>
		public String Password {get{return this.password;}}

		/// <summary>
		/// ユーザIDを返す
		/// </summary>
		/// <value>ユーザID</value>
		public int UID {get{return this.uid;}}

		/// <summary>
		/// プレイヤーネームを返す
		/// </summary>
		/// <value>プレイヤーネーム</value>
		public String Name{get{return this.name;}}
		
		/// <summary>
		/// セッションキーを返す
		/// </summary>
		/// <value>セッションキー</value>
		public String SessionKey{get{return this.sessionKey;}}
		
		/// <summary>
		/// ログインしているか.
		/// </summary>
		/// <value><c>true</c> もしログインしているなら; otherwise, <c>false</c>.</value>
		public bool IsLogin{get{return this.state == PlayerState.Login || this.state == PlayerState.NewGame || this.state == PlayerState.AvatarReady ? true : false;}}

		/// <summary>
		/// アバターの準備ができているか
		/// </summary>
		public bool IsAvatarReady{get{return this.isAvatarReady;}}

		/// <summary>
		/// ニューゲームかどうか
		/// </summary>
		/// <value><c>true</c> ニューゲームなら; otherwise, <c>false</c>.</value>
		public bool IsNewGame{get{return this.state == PlayerState.NewGame ? true : false;}}

		/// <summary>
		/// チュートリアルかどうか
		/// </summary>
		/// <value><c>true</c> if チュートリアル; otherwise, <c>false</c>.</value>
		public bool IsTutorial{get{return this.state == PlayerState.Tutorial ? true : false;}}
		
		#region ks
		/// <summary>
		/// ks ファイルを読み込む
		/// </summary>
		public void LoadData()
		{
			// The same path is used by `SaveData`, so a first run writes the file that later runs
			// read.
			if (File.Exists(Application.persistentDataPath + this.fileName))
			{	
				byte[] data = File.ReadAllBytes(Application.persistentDataPath + this.fileName);
				
				// Each 2-byte length prefix is big-endian on disk, so the bytes are reversed on
				// little-endian hosts before `BitConverter` reads them.
				byte[] vbyte = new byte[2];
				Buffer.BlockCopy(data, 0, vbyte, 0, 2);//下位8ビットが格納されるのでそのままでOK
				if (BitConverter.IsLittleEndian)
				{
					Array.Reverse(vbyte);
				}
				// Example: prefix bytes 00 20 give 32, so the name is read from bytes 2 through
				// 33.
				short playerNameLength = BitConverter.ToInt16(vbyte, 0);
				this.name = UTF8.ByteArrayToString(data, 2, playerNameLength);
				
				// The password length prefix sits right after the name bytes, at offset 2 + name
				// length.
				Buffer.BlockCopy(data, 2 + playerNameLength, vbyte, 0, 2);//下位8ビットが格納されるのでそのままでOK
				if (BitConverter.IsLittleEndian)
				{
					Array.Reverse(vbyte);
				}
				
				// A file shorter than its prefixes claim makes the copies or reads here throw.
				int playerPasswordLength = BitConverter.ToInt16(vbyte, 0);
				this.password = UTF8.ByteArrayToString(data, 2 + playerNameLength + 2, playerPasswordLength);
				Debugger.Log("Player: load data dir " + Application.persistentDataPath + this.fileName);
				Debugger.Log("Player: load name is " + this.name);
				Debugger.Log("Player: load pass length is " + this.password.Length);
			}
			else
			{	
				// A missing file is treated as a new install: credentials are generated, saved,
				// and the player is marked NonRegistered.
				Debugger.Log("Player: create data  ");
				this.state = PlayerState.NonRegistered;
				this.CreateData();
				this.SaveData();
			}
		}
		
		
		/// <summary>
		/// ks ファイルを書き込む
		/// </summary>
		public void SaveData()
		{
			// The prefixes hold each string's character count, and `LoadData` reads them back as
			// byte counts, so the two agree only while each character takes one byte, as in the
			// hex strings from `CreateData`.
			byte[] bytePlayerNameLength = this.GetNetShort(this.name.Length);
			byte[] bytePlayerName = UTF8.StringToByteArray(this.name);
			byte[] bytePlayerPasswordLength = this.GetNetShort(this.password.Length);
			byte[] bytePlayerPassword = UTF8.StringToByteArray(this.password);
			
			// The buffer is twice each encoded string's length plus the two prefixes, so only 4 +
			// name + password bytes are filled and the tail stays zero; `LoadData` reads by the
			// prefixes and never reaches that tail.
			byte[] data = new byte[2 + bytePlayerName.Length * 2 + 2 + bytePlayerPassword.Length * 2];
			int l = 0;
			Buffer.BlockCopy(bytePlayerNameLength, 0, data, l, bytePlayerNameLength.Length);
			l += bytePlayerNameLength.Length;
			Buffer.BlockCopy(bytePlayerName, 0, data, l, bytePlayerName.Length);
			l += bytePlayerName.Length;
			Buffer.BlockCopy(bytePlayerPasswordLength, 0, data, l, bytePlayerPasswordLength.Length);
			l += bytePlayerPasswordLength.Length;
			Buffer.BlockCopy(bytePlayerPassword, 0, data, l, bytePlayerPassword.Length);
			l += bytePlayerPassword.Length;
			
			Debugger.Log("Player: save name is " + this.name);
			Debugger.Log("Player: save pass length is " + this.password.Length);
			Debugger.Log("Player: save data length is " + data.Length);
			
			// Overwrites the whole file each time.
			File.WriteAllBytes(Application.persistentDataPath + this.fileName, data);
		}
		
		
		/// <summary>
		/// Casts to `short`, so values above 32767 wrap; 32 becomes the bytes 00 20 after the
		/// reversal to big-endian.
		/// </summary>
		private byte[] GetNetShort(int i)
		{
			byte[] b = BitConverter.GetBytes((short)i);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(b);
			}
			return b;
		}
		
		/// <summary>
		/// 新規に ks ファイルを作成
		/// 名前とパスワードを生成
		/// </summary>
		private void CreateData()
		{
			//名前
			Guid u = Guid.NewGuid();
			// A GUID without hyphens gives a 32-character hex name.
			this.name = u.ToString().Replace("-", string.Empty);

			// Keeps the first 16 characters of the generated number string, so `genRndBigNum` must
			// return at least 16 characters, or `Substring` throws.
			this.password =  ( new SRP("11525dd328385001ec21dba88db834d003bb05ede01284c04693421de84f4ae94",
				2,
				"6a").genRndBigNum().Substring(0, 16)
			);

			Debugger.Log("Player:name is " + this.name);
			Debugger.Log("Player:pass length is " + this.password.Length);
		}
		#endregion
		
		/// <summary>
		/// サーバ番号からサーバインデクスを計算し返す
		/// </summary>
		/// <returns>サーバインデックス</returns>
		/// <param name="num">最大サーバ数</param>
		public int ServerIndex(int num){
			//エラーチェック
			if (num < 1)
			{
				// Guards against modulo by zero or by a negative count; index 0 is returned
				// instead.
				Debugger.Log("Player: Error, Wrong Server Number");
				return 0;
			}
			//名前からインデックスを返す処理
			byte[] hashBytes = Unlight.Network.SHA1.Hash(Unlight.Network.UTF8.StringToByteArray(this.name));
			// Reads the first four hash bytes in host byte order, so the index depends only on the
			// name and `num`; for example, a value of 10 with `num` 4 gives index 2.
			int hashInt = BitConverter.ToInt32(hashBytes,0);
			
			// C# remainder keeps the sign of hashInt, so a negative remainder is moved up by num
			// to give an index in 0..num-1; for example -7 % 3 is -1, which becomes 2.
			int index = hashInt % num;
			if (index < 0) index += num;

			Debugger.Log("Player: Server Index is " + index);
			
			return index;
		}

		public void OnRealMoneyShop()
		{
			this.isRealMoneyShop = true;
		}
		public void OffRealMoneyShop()
		{
			this.isRealMoneyShop = false;
		}

		/// <summary>
		/// 通知とプレゼントの設定
		/// </summary>
		/// <param name="noticeInvId">通知IDの配列</param>
		/// <param name="noticeId">通知の種類</param>
		/// <param name="noticeReaded">通知の既読フラグ</param>
		/// <param name="expireDate">通知の有効期間</param>
		public void SetNotices(int[] noticeInvId, int[] noticeId, int[] noticeReaded, string expireDate)
		{
			// Both lists are rebuilt from scratch, so notices missing from this call disappear.
			this.newsNotices.Clear();
			this.presentNotices.Clear();
			// The four inputs are parallel: entry i of each array and the i-th '|' piece belong to
			// one notice, and shorter inputs throw `IndexOutOfRangeException`.
			string[] expireDates = expireDate.Split('|');
			for (int i = 0; i < noticeInvId.Length; i++)
			{
				Notice notice = Notice.ID(noticeId[i]);
				NoticeInventory ni = new NoticeInventory(
					new NoticeInventoryParam(
						noticeInvId[i],
						noticeId[i],
						noticeReaded[i],
						expireDates[i],
						0,
						notice
					)
				);
				// Kind 0 goes to news whether read or not; other kinds go to presents only when
				// unread and of kind 1 or 2, and the rest are dropped.
				if (notice.Kind == 0)
				{
					this.newsNotices.Add(ni);
				}
				else
				{
					if (ni.Readed == 0)
					{
						if(notice.Kind == 1 || notice.Kind == 2)
						{
							presentNotices.Add(ni);
						}
					}
				}
			}
			Debugger.LogRed("presentcount", this.PresentNoticeCount);
		}
		
		/// <summary>
		/// プレゼント通知を削除
		/// </summary>
		/// <param name="ni">消す通知</param>
		public void RemoveNotice(NoticeInventory ni)
		{
			// Does nothing when `ni` is not in the present list; news notices are never touched.
			this.presentNotices.Remove(ni);
		}

		/// <summary>
		/// アイテムの配列の設定
		/// </summary>
		/// <param name="itemInvId">アイテムIDの配列</param>
		/// <param name="itemId">アイテムの種類</param>
		public void SetItemns(int[] itemInvId, int[] itemId)
		{
			// `itemInvId` and `itemId` are parallel, and `itemId` must be at least as long as
			// `itemInvId`.
			this.items.Clear();
			for (int i = 0; i < itemInvId.Length; i++)
			{
				this.items.Add(new Item(itemInvId[i], itemId[i]));
			}
		}

	}
}
