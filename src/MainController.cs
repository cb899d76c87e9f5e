/*
 * Runs the app's startup sequence and scene switching from one persistent component. Start reads
 * build info and starts GetXmlText, which fetches a server-list XML from a path built from the
 * build's major and minor version and parses hosts, ports, server state and other settings. The
 * chain then continues through VersionCheck, WaitDownLoad and WaitAuth, and a series of coroutines
 * that wait for the auth connection, registration or login, master data loading, and the lobby and
 * data server connections. Most of these wait steps poll once a second and stop early when the
 * inherited TimeOutCheck reports true. SwitchState turns a SceneState into a scene name and loads
 * it additively behind a fade. The component also routes server error codes to alerts, enforces a
 * resume timeout after the app is paused, runs keep-alive loops, and relays transfer-code replies
 * to an OptionManager.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Linq;
using System.IO;
using Unlight.Models;

/// <summary>
/// メインコントローラー。
/// シーンの遷移を担当する。
/// </summary>
[Serializable]
public class MainController : BaseController
{
    /// <summary>
    /// シーンの状態を指定する定数。
    /// </summary>
    public enum SceneState
    {
        /// <summary>
        /// Each value is cast to int and used as an index into SceneNameSet, so this order must
        /// match that array entry for entry; a new state needs its scene name at the same position
        /// there.
        /// </summary>
        Start = 0,          //スタートシーン
        Maintain,           //メンテナンス中
        Title,              //タイトルシーン
        Register,           //ユーザー登録シーン
        Lobby,              //ロビーシーン
        BattleLobby,        //購入前拡張ロビーシーン
        Battle,             //ゲームシーン
        DeckSelect,         //デッキ選択シーン
        DeckEdit,           //デッキ編集シーン
        Match,              //対戦待ち受けシーン
        Restart,            //リスタートシーン
        Darkroom,           //暗室
        Download,           //アセットバンドルのダウンロードシーン
        AvatarCloset,       //アバタークローゼット
    }

    // ***** 変数 *****
    /// <summary>
    /// 唯一のインスタンス。
    /// </summary>
    private static MainController instance = null;

    /// <summary>
    /// 現在のシーン。
    /// </summary>
    private SceneState state;

    /// <summary>
    /// リリース時のサーバーURLに切り替えるか
    /// </summary>
    [SerializeField]
    private bool ReleaseURLOn = false;

    /// <summary>
    /// インスペクタから変更できるサーバー情報URL
    /// </summary>
    [SerializeField]
    private string serverInfoURL = "http://192.168.1.65/test/www/assets/";

    /// <summary>
    /// ロビーサーバーの一覧を記述したXMLのファイル名
    /// </summary>
    [SerializeField]
    private string serverInfoXML = "config_mobile_sb.xml";

    /// <summary>
    /// 接続先サーバーのインデックス
    /// </summary>
    private int serverIndex;

    /// <summary>
    /// ビルド情報
    /// </summary>
    private string buildInfo;

    /// <summary>
    /// サーバーバージョン
    /// </summary>
    private string serverVersion;

    /// <summary>
    /// Authサーバーのホスト名
    /// </summary>
    private List<string> authURLSet = new List<string>();

    /// <summary>
    /// AuthサーバーのPort番号
    /// </summary>
    private List<int> authPortSet = new List<int>();

    /// <summary>
    /// Stays -1 until a state element in the server XML sets it. WaitAuth continues only when this
    /// is exactly 1; any other value, including -1 when no state element was parsed, shows
    /// maintenanceInfo and quits.
    /// </summary>
    private int serverState = -1;

    /// <summary>
    /// Default alert text for the maintenance case, replaced by the maint_str element's text when
    /// the XML has one.
    /// </summary>
    private string maintenanceInfo = "Maintenance";

    /// <summary>
    /// 払出サーバーのURL
    /// </summary>
    private string paymentServerURL = "http:payment.game.example:9292/game/payment";

    /// <summary>
    /// デッキフォーマットのランキングマッチ開始日
    /// </summary>
    private DateTime rankMatchStart = new DateTime(0);

    /// <summary>
    /// デッキフォーマットのランキングマッチ終了日
    /// </summary>
    private DateTime rankMatchEnd = new DateTime(0);

    /// <summary>
    /// フェードコントローラ。
    /// </summary>
    [SerializeField]
    private Fade fade;

    /// <summary>
    /// ローディングアニメーションコントローラ。
    /// </summary>
    [SerializeField]
    private Loading loading;

    /// <summary>
    /// 定数ローダー
    /// </summary>
    private ConstLoader constLoader;

    /// <summary>
    /// ポーズ中にした最終時刻
    /// </summary>
    private DateTime pauseTime;

    /// <summary>
    /// スリープ時のタイムアウト秒
    /// </summary>
    [SerializeField,Tooltip("スリープ時のタイムアウト秒")]
    private float AppSleepTimeOut = 50.0f;

    /// <summary>
    /// ミリ秒
    /// </summary>
    private int msec;

    /// <summary>
    /// 秒
    /// </summary>
    private int sec;

    /// <summary>
    /// 分
    /// </summary>
    private int min;

    /// <summary>
    /// 時間
    /// </summary>
    private int hour;

    /// <summary>
    /// 受信コマンドの最大記録数
    /// </summary>
    [SerializeField]
    private int ReceiveCommandsMax = 20;

    /// <summary>
    /// 受信したコマンドのリスト
    /// </summary>
    public List<string> ReceiveCommands = new List<string>();

    /// <summary>
    /// フレームカウント
    /// </summary>
    private int frameCount = 0;

    /// <summary>
    /// 受信コマンドのリストが更新されたか
    /// </summary>
    public bool Dirty = false;

    // SceneName List
    private readonly string[] SceneNameSet =
    {
        "Start", "Maintain", "Title", "Register",
        "Lobby", "BattleLobby", "Battle", "DeckSelect",
        "DeckEdit", "Match", "Restart", "Darkroom", "Download", "AvatarCloset"
    };

    // Language List
    private readonly string[] LangNameSet =
    {
        "Japanese", "Chinese (Traditional)"
    };

    /// <summary>
    /// オプションマネージャー
    /// </summary>
    private OptionManager optMan;

    // ***** プロパティ *****
    /// <summary>
    /// SceneStateのプロパティ。
    /// ※現在のシーンを設定する場合は、SetNextScene関数を使うこと。
    /// </summary>
    public SceneState State
    {
        get
        {
            return this.state;
        }
    }

    /// <summary>
    /// When ReleaseURLOn is set, reading this property writes the release URL into serverInfoURL,
    /// so the field keeps the release value from then on.
    /// </summary>
    public string ServerInfoURL
    {
        get
        {
            if (ReleaseURLOn)
            {
                this.serverInfoURL = "https://storage.game.example/assets/";
            }
            return this.serverInfoURL;
        }
    }

    /// <summary>
    /// Works the same way as ServerInfoURL: with ReleaseURLOn set, the release file name is written
    /// into the field and then returned.
    /// </summary>
    public string ServerInfoXML
    {
        get
        {
            if (ReleaseURLOn)
            {
                this.serverInfoXML = "config_mobile.xml";
            }
            return this.serverInfoXML;
        }
    }

    public string AppStoreURL
    {
        get
        {
            return "https://play.google.com/store/apps/details?id=com.example.cardgame";
        }
    }

    public string BuildInfo
    {
        get
        {
            return this.buildInfo;
        }
    }

    /// <summary>
    /// Returns the default below until GetXmlText finds a shop_url element and replaces it.
    /// </summary>
    public string PaymetServerURL
    {
        get
        {
            return this.paymentServerURL;
        }
    }

    /// <summary>
    /// Both rank match bounds stay equal to DateTime.MinValue, which is what new DateTime(0) gives,
    /// unless the XML supplies a date that DateTime.TryParse accepts.
    /// </summary>
    public DateTime RankMatchStart
    {
        get
        {
            return this.rankMatchStart;
        }
    }

    public DateTime RankMatchEnd
    {
        get
        {
            return this.rankMatchEnd;
        }
    }

    public ConstLoader ConstLoader
    {
        get
        {
            return this.constLoader;
        }
    }

    /// <summary>
    /// On first use, finds a MainController in the loaded scenes and caches it. OnDestroy clears
    /// the cache, so the next read searches again.
    /// </summary>
    public static MainController Instance
    {
        get
        {
            return instance ?? (instance = FindObjectOfType<MainController>());
        }
    }    

    /// <summary>
    /// 初期化時に呼ばれる関数。
    /// 唯一のインスタンスを設定する。
    /// ※既に設定されている場合は、関数を抜ける。
    /// </summary>
    void Awake()
    {
        // Any MainController that is not the cached instance destroys its whole GameObject, so
        // only one controller survives when a scene holding another copy is loaded.
        if (this != Instance)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    /// <summary>
    /// 破棄されるときに呼ばれる関数。
    /// </summary>
    void OnDestroy()
    {
        // Only the registered instance clears the static field, so destroying a duplicate in Awake
        // does not drop the live one.
        if (this == Instance)
        {
            instance = null;
        }
    }

    /// <summary>
    /// 初期化関数。
    /// </summary>
    void Start()
    {
        // スリープを無効にする
        Screen.sleepTimeout = -1;

        // ConstLoader must be on this same GameObject. GetXmlText waits until this field is set
        // and the loader reports a BuildVersion.
        constLoader = GetComponent<ConstLoader>();
        FlagManager.Instance.Init();

        // Snapshots the clock for SetCommand timestamps; Update refreshes these fields every
        // frame.
        msec = DateTime.Now.Millisecond;
        sec = DateTime.Now.Second;
        min = DateTime.Now.Minute;
        hour = DateTime.Now.Hour;
        base.Start();

        // ビルド情報を表示
        TextAsset textAsset = Resources.Load("BuildInfo") as TextAsset;
        buildInfo = textAsset.text;
        Debugger.LogYellow(buildInfo);

        // Starts the startup chain: XML fetch, version check, asset download, then authentication.
        StartCoroutine(GetXmlText());
    }

    /// <summary>
    /// Repeats Start's setup, but first closes all five server connections. It skips the XML fetch,
    /// version check and download, and goes straight to WaitAuth, reusing serverState and the host
    /// and port lists from the earlier fetch.
    /// </summary>
    public void Restart()
    {
        closeAllServersConnection();
        constLoader = GetComponent<ConstLoader>();
        FlagManager.Instance.Init();

        msec = DateTime.Now.Millisecond;
        sec = DateTime.Now.Second;
        min = DateTime.Now.Minute;
        hour = DateTime.Now.Hour;

        // ビルド情報を表示
        TextAsset textAsset = Resources.Load("BuildInfo") as TextAsset;
        buildInfo = textAsset.text;
        Debugger.LogYellow(buildInfo);

        StartCoroutine(WaitAuth());
    }

    /// <summary>
    /// Closes the auth, data, lobby, match and battle connections in that order.
    /// </summary>
    private void closeAllServersConnection()
    {
        AuthServer.Instance.Close();
        DataServer.Instance.Close();
        LobbyServer.Instance.Close();
        MatchServer.Instance.Close();
        BattleServer.Instance.Close();
    }

    IEnumerator VersionCheck()
    {
        // serverVersion is expected as "major.minor"; for example "3.12" gives major 3 and minor
        // 12, and the revision passed on is always 0.
        string[] strs = serverVersion.Split('.');
        int major = int.Parse(strs[0]);
        int minor = int.Parse(strs[1]);
        yield return StartCoroutine(constLoader.BuildVersionCheck(major, minor, 0));
        // When the build version is rejected, the chain stops here, so no download or login
        // follows.
        if (!constLoader.BuildVerOK)
        {
            yield break;
        }

        StartCoroutine(WaitDownLoad());
    }

    IEnumerator WaitDownLoad()
    {
        // Download専用シーンへ遷移
        SwitchState(SceneState.Download, true);

        // 次のシーンが表示されるまで待つ
        yield return 0;

        // ダウンロードシーンのコントローラを取得
        AssetBundleDownloader downloader = null;
        // The Download scene has only just been requested, so this checks every frame until its
        // AssetBundleDownloader object exists.
        while (downloader == null)
        {
            GameObject go = GameObject.Find("AssetBundleDownloader");
            if (go != null)
            {
                downloader = go.GetComponent<AssetBundleDownloader>();
            }
            yield return 0;
        }
        // Authentication starts only after the whole asset download coroutine has finished.
        yield return StartCoroutine(downloader.AssetsDownLoad(loading));
        StartCoroutine(WaitAuth());
    }

    IEnumerator WaitAuth()
    {
        InputGestureManager.Instance.CurrentCamera = Camera.main;

        // MultiTouchを無効にする
        Input.multiTouchEnabled = false;

        // サーバーが稼働中なら
        if (serverState == 1)
        {
            // Host and port are both looked up with this one index. The two lists are filled in
            // parallel from the XML, so the i-th host pairs with the i-th port.
            serverIndex = Unlight.Models.Player.Instance.ServerIndex(authURLSet.Count);

            // The language is set before the three localization initialisations so that they load
            // text for the chosen language.
            ChangeLang();

            // ローカライズ
            ErrorMessages.InitializeLocalization();

            // ローカライズ
            ConstPhrase.InitializeLocalization();

            // ローカライズ
            ULConstant.Instance.InitializeLocalization();

            string host = authURLSet[serverIndex];
            int port = authPortSet[serverIndex];

            Debug.Log("NetWork:host " + host);
            Debug.Log("NetWork:port " + port);

            // アドレスとポートにつなぐ
            AuthServer.Instance.Connect(host, port);
            // The connection is only started here; WaitConnect polls until it is up.
            StartCoroutine(WaitConstantData());
        }
        else
        {
            // The maintenance text comes from maint_str, or "Maintenance" if that element was
            // absent; closing the alert quits the app.
            Alerter.Instance.Show(maintenanceInfo, Application.Quit);
            Debug.Log("NetWork:Server Maintenance serverState");
        }
        yield break;
    }

    /// <summary>
    /// プレイヤのセーブデータから言語を判断しサーバ通信前処理として入る
    /// </summary>
    public void ChangeLang()
    {
        // LocalizationManagerを使ってみる
        I2.Loc.LocalizationManager.CurrentLanguage = LangNameSet[Unlight.Models.Player.Instance.Lang];
    }

    /// <summary>
    /// Only hands over to WaitConnect; nothing else happens between these steps.
    /// </summary>
    IEnumerator WaitConstantData()
    {
        StartCoroutine(WaitConnect());

        yield break;
    }

    /// <summary>
    /// フェードアウトさせる。
    /// </summary>
    /// <param name="time">所要時刻。</param>
    public void FadeOut(float time, System.Action act = null)
    {
        // Runs the fade and hides the loading indicator over the same duration. SwitchState calls
        // this after the new scene is in place.
        fade.FadeOut(time, act);
        loading.Hide(time);
    }

    /// <summary>
    /// フェードインさせる。
    /// </summary>
    /// <param name="time">所要時刻。</param>
    public void FadeIn(float time, System.Action act = null)
    {
        // Runs the fade and shows the loading indicator. SwitchState calls this before swapping
        // scenes, and does the swap in the callback.
        fade.FadeIn(time, act);
        loading.Show(time);
    }

    /// <summary>
    /// 指定された状態に合わせて、遷移先のシーンを変更する。
    /// </summary>
    /// <param name="s">状態。</param>
    /// <param name="bFadeOut">フェードアウトをするか</param>
    public void SwitchState(SceneState s, bool bFadeOut = true)
    {
        Debug.Log("SWITCH STATE:" + s.ToString());
        // state changes before the transition starts, so State already reports the new scene while
        // the fade is still running.
        state = s;
        switch (state)
        {
            // Download is switched at once with no fade, which WaitDownLoad relies on when it
            // starts looking for the downloader a frame later.
            case SceneState.Download:
                // 即時遷移
                SwitchScene(SceneNameSet[(int)s]);
                break;
            // Lobby is routed through ToLoginServers, which reconnects any dropped lobby or data
            // connection before the fade and switch.
            case SceneState.Lobby:
                // サーバーに再接続後、遷移
                ToLoginServers(s, bFadeOut);
                break;
            default:
                // A 0.3 s fade runs first and the scene is swapped in its callback. A 1.0 s fade
                // out follows only when bFadeOut is true; otherwise the screen stays covered until
                // something calls FadeOut.
                FadeIn(0.3f,
                    () =>
                    {
                        SwitchScene(SceneNameSet[(int)s]);
                        if (bFadeOut)
                        {
                            FadeOut(1.0f);
                        }
                    }
                    );
                break;
        }        
    }

    public bool IsLobby()
    {
        return state == SceneState.Lobby;
    }

    /// <summary>
    /// サーバーログイン後に状態を変更する。
    /// </summary>
    /// <param name="s">状態。</param>
    /// <param name="bFadeOut">フェードアウトをするか</param>    
    private void ToLoginServers(SceneState s, bool bFadeOut = true)
    {
        // ロビーサーバーに接続する
        if (!LobbyServer.Instance.Connected)
        {
            // ReLoginLobby runs on its own, so the scene switch below does not wait for the lobby
            // to reconnect.
            StartCoroutine(ReLoginLobby());
        }

        // データサーバーに接続する
        if (!DataServer.Instance.Connected)
        {
            // Only reconnects when the data server is not already connected.
            DataServer.Instance.Negotiation();
        }

        // 遷移
        FadeIn(0.3f,
            () =>
                    {
                        // Same transition as SwitchState's default branch: swap the scene in the
                        // fade callback, then fade out if requested.
                        SwitchScene(SceneNameSet[(int)s]);
                        if (bFadeOut)
                        {
                            FadeOut(1.0f);
                        }
                    }
            );
    }

    /// <summary>
    /// シーンを遷移させる
    /// </summary>
    /// <param name="sceneName"></param>
    private void SwitchScene(string sceneName)
    {
        // メインは残す以外を破棄させる
        foreach (string scene in SceneNameSet)
        {
            // name is this component's GameObject name, so a listed scene with that name stays
            // loaded. Every other scene in SceneNameSet that is loaded gets unloaded, and scenes
            // not in the list are never touched.
            if (name != scene)
            {
                if (SceneManager.GetSceneByName(scene).isLoaded)
                {
                    SceneManager.UnloadScene(scene);
                }
            }
        }

        // Additive mode keeps the scene holding this controller loaded next to the new one.
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);

        // 一応
        Resources.UnloadUnusedAssets();
        // Runs after the old scenes are unloaded, so their assets are no longer referenced and can
        // be released.
        GC.Collect();
    }

    /// <summary>
    /// 以下を無限ループで処理する。
    /// 
    /// ・サーバーに接続されているときに、処理を抜ける。
    /// ・サーバーに接続されていないときに、接続を実施する。
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitConnect()
    {
        // Polls once a second until the auth socket is up. On a timeout the coroutine ends and no
        // later step starts.
        while (AuthServer.Instance.Connected == false)
        {
            Debug.Log("NetWork:wait connection ...");
            yield return new WaitForSeconds(1.0f);
            if (TimeOutCheck()) yield break;
        }
        // Close handling is switched on only after the connection exists.
        AuthServer.Instance.EnableCloseAction();
        // Stops any earlier heartbeat first, so a reconnect never leaves two keep-alive loops
        // running for the auth server.
        if (authHeartBeat != null) StopCoroutine(authHeartBeat);
        authHeartBeat = StartCoroutine(AuthHeartBeatConnect());

        // An unregistered player registers by name and then WaitRegist starts authentication. A
        // registered player authenticates straight away.
        if (Unlight.Models.Player.Instance.GetState() == PlayerState.UNREGISTERED)
        {
            Debug.Log("NetWork:wait start regist");
            AuthServer.Instance.Register(Unlight.Models.Player.Instance.Name);
            StartCoroutine(WaitRegist());
        }
        else
        {
            Debug.Log("NetWork:wait start auth");
            AuthServer.Instance.AuthStart();
            StartCoroutine(WaitLogin());
        }

        // Resets the inherited timeoutCounter once this step is through.
        timeoutCounter = 0f;
    }

    /// <summary>
    /// ユーザー登録が終わるまで待つ。
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitRegist()
    {
        // After registration completes, this takes the same path as an already-registered player:
        // start auth, then wait for login.
        while (Unlight.Models.Player.Instance.GetState() != Unlight.Models.PlayerState.Registered)
        {
            Debug.Log("NetWork:regist...");
            yield return new WaitForSeconds(1.0f);
            if (TimeOutCheck()) yield break;
        }

        AuthServer.Instance.AuthStart();
        StartCoroutine(WaitLogin());
        Debug.Log(LobbyServer.Instance);
        timeoutCounter = 0f;
    }

    /// <summary>
    /// ログインが終わるまで待つ。
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitLogin()
    {
        while (!Unlight.Models.Player.Instance.IsLogin)
        {
            Debug.Log("NetWork:login...");
            yield return new WaitForSeconds(1.0f);
            if (TimeOutCheck()) yield break;

            // If the player state turns back to UNREGISTERED while waiting, this registers again
            // and hands over to WaitRegist. That step then restarts auth and a new WaitLogin.
            if (Unlight.Models.Player.Instance.GetState() == PlayerState.UNREGISTERED)
            {
                Debug.Log("NetWork:wait start regist");
                AuthServer.Instance.Register(Unlight.Models.Player.Instance.Name);
                StartCoroutine(WaitRegist());
                yield break;
            }
        }
        StartCoroutine(WaitCheckDataVersion());

        timeoutCounter = 0f;
    }

    /// <summary>
    /// データのバージョン情報が変わってたら新しいの取得
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitCheckDataVersion()
    {
        // バージョン情報が届くまで待つ
        while (!Player.Instance.IsVersionInfoGot)
        {
            // Checks every frame with no timeout check, so the chain stays here until version info
            // arrives.
            yield return 0;
        }

        // データローダーでのマスタロードを開始
        yield return StartCoroutine(constLoader.LoadStart(Player.Instance.ClientMajorVersion, Player.Instance.ClientMinorVersion, Player.Instance.ClientRevisionVersion, Player.Instance.BinDataVersion, Player.Instance.Lang));

        // データローダーからのマスタロードを待つ
        while (!constLoader.Loaded)
        {
            // Also waits frame by frame without a timeout, until the master data has loaded.
            yield return 0;
        }


        StartCoroutine(WaitLobbyServerLogin());

        timeoutCounter = 0f;
    }

    /// <summary>
    /// ロビーサーバーアクセス準備完了まで待つ。
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitLobbyServerLogin()
    {
        // Only polls; nothing in this coroutine starts the lobby connection.
        while (LobbyServer.Instance.Connected == false)
        {
            Debug.Log("NetWork:lobbySereverConnect...");
            yield return new WaitForSeconds(1.0f);
            if (TimeOutCheck()) yield break;
        }
        LobbyServer.Instance.EnableCloseAction();
        if (lobbyHeartBeat != null) StopCoroutine(lobbyHeartBeat);
        // Replaces any earlier lobby heartbeat, as WaitConnect does for auth.
        lobbyHeartBeat = StartCoroutine(LobbyHeartBeatConnect());

        // The Title scene loads through SwitchState's default fading branch before lobby
        // negotiation starts.
        SwitchState(SceneState.Title);
        LobbyServer.Instance.Negotiation();

        // The data server wait starts only after the lobby step.
        StartCoroutine(WaitDataServerLogin());
        timeoutCounter = 0f;
    }

    /// <summary>
    /// データサーバーアクセス準備完了まで待つ。
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitDataServerLogin()
    {
        while (DataServer.Instance.Connected == false)
        {
            Debug.Log("NetWork:dataSereverConnect...");
            yield return new WaitForSeconds(1.0f);
            if (TimeOutCheck()) yield break;
        }
        DataServer.Instance.EnableCloseAction();
        // DataHeartBeatConnect ends at once, so no keep-alive loop runs for the data server, and
        // its handle is not stored.
        StartCoroutine(DataHeartBeatConnect());

        DataServer.Instance.Negotiation();
        timeoutCounter = 0f;
    }

    /// <summary>
    /// エラーに応じて必要な処理を行う
    /// </summary>
    /// <param name="errorNo"></param>
    public void ErrorNo(int errorNo)
    {
        // Picks the alert's follow-up action by error code. The codes listed with the title case,
        // and any unlisted code, restart to the title. Code 4 calls back into deck editing and 21
        // into match waiting. Codes 14 and 24 abort a running battle, close every connection and
        // quit. For example, ErrorNo(14) during a battle aborts it, closes all five servers, then
        // shows the alert with ApplicationQuit as its action.
        string message = ErrorMessages.Get(errorNo);

        System.Action action;
        switch (errorNo)
        {
            case 2:
            case 3:
            case 11:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 12:
                action = GotoTitleFromError;
                break;
            case 4:         // デッキ名
                // The callback is bound to whatever DeckEditController instance exists when the
                // error arrives.
                action = DeckEditController.Instance.DeckNameErrorCallback;
                break;
            case 24:
                if (BattleController.Instance != null)
                // バトル中ならアボート(バトル中サーバー切断も同時にされるから見てない)
                {
                    BattleController.Instance.Abort();
                }
                closeAllServersConnection();
                action = ApplicationQuit;
                break;
            case 21:
                action = MatchController.Instance.CloseWaitingHandler;
                break;
            case 14:
                if (BattleController.Instance != null)
                // バトル中ならアボート(バトル中サーバー切断も同時にされるから見てない)
                {
                    BattleController.Instance.Abort();
                }
                // 全サーバーとの通信の遮断
                closeAllServersConnection();
                action = ApplicationQuit;
                break;
            default:
                action = GotoTitleFromError;
                break;
        }

        // The chosen action is passed as the alert's callback, so it runs through Alerter rather
        // than here.
        Alerter.Instance.Show(message, action);
    }

    /// <summary>
    /// エラー後にタイトルへ飛ばす処理
    /// </summary>
    public void GotoTitleFromError()
    {
        // Requires a GameObject named "StartMain" that has a StartMain component.
        GameObject go = GameObject.Find("StartMain");
        StartMain startMain = go.GetComponent<StartMain>();
        startMain.RestartMain();
    }

    /// <summary>
    /// アプリ終了処理
    /// </summary>
    public void ApplicationQuit()
    {
        Application.Quit();
    }
    /// <summary>
    /// Reloads the player, then loads the Restart scene directly. This skips the fade and leaves
    /// state unchanged.
    /// </summary>
    public void GotoStart()
    {
        Unlight.Models.Player.ReLoad();

        // スタートに飛ばす
        this.SwitchScene("Restart");
    }

    /// <summary>
    /// Only "Auth" leads to an alert and quitting; "Lobby" and any other name do nothing.
    /// </summary>
    public void SocketClose(string serverName)
    {
        if (serverName == "Auth")
        {
            Alerter.Instance.Show(ConstPhrase.NetworkDisconnect, ApplicationQuit);
        }
        else if (serverName == "Lobby")
        {
        }
    }

    /// <summary>
    /// アプリケーションが起動してるときのロビーサーバーのログインリトライ処理
    /// （着信した時に発動してるかと）
    /// </summary>
    /// <returns></returns>
    IEnumerator ReLoginLobby()
    {
        // Waits briefly before connecting, then polls every 1.5 s until connected or timed out.
        yield return new WaitForSeconds(0.1f);
        Debugger.LogRed("connect");
        LobbyServer.Instance.Connect();
        while (!LobbyServer.Instance.Connected)
        {
            yield return new WaitForSeconds(1.5f);
            if (TimeOutCheck()) yield break;
        }
        LobbyServer.Instance.EnableCloseAction();
        if (lobbyHeartBeat != null) StopCoroutine(lobbyHeartBeat);
        lobbyHeartBeat = StartCoroutine(LobbyHeartBeatConnect());

        Debugger.LogRed("negotiation");
        // Sends Relogin instead of the Negotiation used on first login.
        LobbyServer.Instance.Relogin();
        timeoutCounter = 0f;
    }

    /// <summary>
    /// Called for a timeout; the player sees a disconnect alert, and closing it quits the app.
    /// </summary>
    protected override void DoTimeOut()
    {
        Alerter.Instance.Show(ConstPhrase.NetworkDisconnect, this.ApplicationQuit);
    }

    /// <summary>
    /// Waits for an existing lobby connection and then negotiates; unlike ReLoginLobby, it does not
    /// call Connect itself.
    /// </summary>
    IEnumerator WaitLobbyServerReLogin()
    {
        while (LobbyServer.Instance.Connected == false)
        {
            yield return new WaitForSeconds(1.0f);
            if (TimeOutCheck()) yield break;
        }

        LobbyServer.Instance.Negotiation();
    }

    /// <summary>
    /// Tweens the transform to the position it already has, so nothing moves and the tween acts as
    /// a delay of sec seconds. It reads the static field directly, so Instance must have been
    /// resolved first.
    /// </summary>
    public static Tween GetWaitTween(float sec = 0.5f)
    {
        return instance.trans.DOMove(instance.trans.position, sec);
    }

    public void SetCommand(string str)
    {
        // Prefixes the command with the clock from the last Update. For example, at 14:05:09 and 7
        // ms, "abc" becomes "14:05:09.007 : abc".
        str = hour.ToString("00:") + min.ToString("00:") 
            + sec.ToString("00") + "." + msec.ToString("000 : ") 
            + str;

        ReceiveCommands.Add(str);

        // Keeps only the newest ReceiveCommandsMax entries: with the default of 20, the 21st add
        // removes the oldest at index 0.
        if(ReceiveCommands.Count > ReceiveCommandsMax)
        {
            ReceiveCommands.RemoveAt(0);
        }

        // Marks the list as changed for readers; this class never clears the flag.
        Dirty = true;
    }

    private void Update()
    {
        base.Update();        
        msec = DateTime.Now.Millisecond;
        sec = DateTime.Now.Second;
        min = DateTime.Now.Minute;
        hour = DateTime.Now.Hour;
        // Reapplies the screen orientation every frame.
        CheckScreanDir();
    }

    /// <summary>
    /// Follows the device only into the two landscape orientations; portrait, face-up and other
    /// readings leave the screen orientation unchanged.
    /// </summary>
    public void CheckScreanDir()
    {
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            if (Screen.orientation != ScreenOrientation.LandscapeLeft)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
        }

        if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            if (Screen.orientation != ScreenOrientation.LandscapeRight)
            {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }
        }
    }

    private IEnumerator GetXmlText()
    {
        // With ReleaseURLOn set, ServerInfoURL and ServerInfoXML give the release values;
        // otherwise the inspector's values reach this request.
        string url = ServerInfoURL;

        // ConstLoaderの取得待ち
        while (constLoader == null || constLoader.BuildVersion == null)
        {
            yield return 0;
        }

        // Adds a version folder with the minor number padded to two digits. For example, major 1
        // and minor 5 give "1_05/", so the full URL is the base URL plus "1_05/Android/" plus the
        // XML name.
        url += string.Format("{0}_{1:D2}/", constLoader.BuildVersion.Major, constLoader.BuildVersion.Minor);
        url += "Android/";
        url += ServerInfoXML;
        Debugger.Log("serverInfoURL:" + url);

        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.Send();
        bool gotXml = false;
        if (request.isError)
        {
            Debug.Log(request.error);
        }
        else
        {
            // Only a 200 response is parsed; any other status leaves gotXml false and falls
            // through to the backup request.
            if (request.responseCode == ULConstantHttp.OK_200)
            {
                gotXml = true;
                byte[] donwloadBinary = request.downloadHandler.data;

                // XMLファイルの読み込み.
                Stream stream = new MemoryStream(donwloadBinary);
                // テキストストリームを開く.
                XmlTextReader textReader = new XmlTextReader(stream);
                // External resources referenced by the document are not resolved.
                textReader.XmlResolver = null;
                // XMLファイルを終端まで読み込む.

                string eleName = string.Empty;
                // Remembers the latest element name and assigns each text node by that name. After
                // name and port the name is cleared, so only one value is taken per element; the
                // other fields are overwritten by later text under the same element.
                while (textReader.Read())
                {
                    if (textReader.NodeType == XmlNodeType.Element)
                    {
                        Debugger.LogRed("NetWork:Elementname is " + textReader.Name);
                        eleName = textReader.Name;
                    }

                    if (eleName == "name" && textReader.NodeType == XmlNodeType.Text)
                    {
                        Debugger.LogRed("NetWork:hostname is " + textReader.Value);
                        // Hosts and ports are appended in document order, and WaitAuth pairs them
                        // by index.
                        authURLSet.Add(textReader.Value);
                        eleName = string.Empty;
                    }

                    if (eleName == "port" && textReader.NodeType == XmlNodeType.Text)
                    {
                        Debug.Log("NetWork:text port is " + textReader.Value);
                        // A port that is not an integer makes int.Parse throw, which ends this
                        // coroutine before VersionCheck.
                        authPortSet.Add(int.Parse(textReader.Value));
                        eleName = string.Empty;
                    }

                    if (eleName == "maint_str" && textReader.NodeType == XmlNodeType.Text)
                    {
                        Debug.Log("NetWork:text maintenance info is " + textReader.Value);
                        maintenanceInfo = textReader.Value;
                    }

                    if (eleName == "state" && textReader.NodeType == XmlNodeType.Text)
                    {
                        Debug.Log("NetWork:text server state is " + textReader.Value);
                        serverState = int.Parse(textReader.Value);
                    }

                    if (eleName == "server_version" && textReader.NodeType == XmlNodeType.Text)
                    {
                        Debug.Log("NetWork:text server version is " + textReader.Value);
                        serverVersion = textReader.Value;
                    }

                    if (eleName == "shop_url" && textReader.NodeType == XmlNodeType.Text)
                    {
                        Debug.Log("NetWork:shop url is " + textReader.Value);
                        paymentServerURL = textReader.Value;
                    }

                    if (eleName == "month_match_start_date" && textReader.NodeType == XmlNodeType.Text)
                    {
                        DateTime date;
                        // If parsing fails, the previous bound stays, and the log line shows
                        // DateTime's default value.
                        if (DateTime.TryParse(textReader.Value, out date))
                        {
                            rankMatchStart = date;
                        }
                        Debug.Log("NetWork:month match start date " + date);
                    }

                    if (eleName == "month_match_end_date" && textReader.NodeType == XmlNodeType.Text)
                    {
                        DateTime date;
                        if (DateTime.TryParse(textReader.Value, out date))
                        {
                            rankMatchEnd = date;
                        }
                        Debug.Log("NetWork:month match end date " + date);
                    }
                }
            }
        }
        request.Dispose();

        // ダウンロードしたサーバー情報XMLので取得失敗したら
        if (gotXml == false)
        {
            // バックアップを準備しておいたサーバー情報XMLを取得
            url = ServerInfoURL + "config_mobile.xml";
            Debugger.Log("serverInfoURL:" + url);

            // バックアップのサーバー情報XMLがちゃんと見れてれば
            request = UnityWebRequest.Get(url);
            yield return request.Send();
            if (request.isError == false)
            {
                // A readable backup file is not parsed. The host lists stay empty and the chain
                // stops after BuildVersionCheck, without reaching VersionCheck or WaitAuth.
                if (request.responseCode == ULConstantHttp.OK_200)
                {
                    request.Dispose();
                    // 強制的に古い通信を行わせる
                    StartCoroutine(constLoader.BuildVersionCheck(0, 0, 0));
                    yield break;        // 終了
                }
            }
            request.Dispose();
            // Reached when both the versioned XML and the backup fail; closing the alert quits the
            // app.
            Alerter.Instance.Show(ConstPhrase.NetworkNonConnect, Application.Quit);
            yield break;        // 終了
        }

        // Only a successfully parsed XML continues to the version check.
        StartCoroutine(VersionCheck());
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log(pauseStatus);
        // Pause and resume are ignored entirely while the real-money shop flag is set.
        if(Unlight.Models.Player.Instance.IsRealMoneyShop)
        {
            return;
        }

        if (pauseStatus)
        {
            // Stores a deadline rather than the pause time. With the default 50 s, pausing at t
            // gives a deadline of t+50, and resuming at t+60 triggers the alert below.
            pauseTime = DateTime.Now.AddSeconds(AppSleepTimeOut);
        }
        else
        {
            // The alert sends the player back to the title through GotoTitleFromError.
            if (pauseTime < DateTime.Now && Alerter.Instance != null)
            {
                Alerter.Instance.Show(ConstPhrase.NetworkDisconnect, GotoTitleFromError);
            }
        }
    }

    /// <summary>
    /// The running keep-alive loops: a reconnect stops the old one before it starts its own.
    /// </summary>
    private Coroutine authHeartBeat, lobbyHeartBeat;

    private IEnumerator LobbyHeartBeatConnect()
    {
        // Checks the connection, waits 60 s, then sends a keep-alive. Once the check fails the
        // loop ends, and the stored handle is replaced on the next reconnect.
        while (LobbyServer.Instance.Connected)
        {
            Debugger.LogRed("CS_HEART_BEAT");
            yield return new WaitForSeconds(60.0f);
            LobbyServer.Instance.CsKeepAlive();
        }
        yield break;
    }

    private IEnumerator AuthHeartBeatConnect()
    {
        while (AuthServer.Instance.Connected)
        {
            Debugger.LogRed("CS_HEART_BEAT");
            yield return new WaitForSeconds(60.0f);
            AuthServer.Instance.CsKeepAlive();
        }
        yield break;
    }

    /// <summary>
    /// Ends at once, so no keep-alive is sent to the data server.
    /// </summary>
    private IEnumerator DataHeartBeatConnect()
    {
        yield break;
    }

    /// <summary>
    /// Passes the server's reply to the OptionManager stored by the last request method; it is
    /// dropped when no request has been made.
    /// </summary>
    public void TransitionCode(string code, string expireTime)
    {
        if (optMan == null)
        {
            return;
        }
        optMan.TransitionCode(code, expireTime);
    }

    public void TransitionCodeOk(string pass, string name)
    {
        if (optMan == null)
        {
            return;
        }
        optMan.TransitionCodeOk(pass, name);
    }

    public void TransitionCodeFailed()
    {
        if (optMan == null)
        {
            return;
        }
        optMan.TransitionCodeFailed();
    }

    public void NewTransitionCode(OptionManager opt, string pass)
    {
        // Stores the requester before sending, so the asynchronous reply can reach it through the
        // relay methods above.
        optMan = opt;

        LobbyServer.Instance.CsNewTransitionCode(pass);
    }

    public void SetTransitionCode(OptionManager opt, string code)
    {
        optMan = opt;

        LobbyServer.Instance.CsSetTransitionCode(code);
    }

    public void SaveTrasitionCodeOk(OptionManager opt, string code)
    {
        optMan = opt;

        LobbyServer.Instance.CsSaveTrasitionCodeOk(code);
    }
}
