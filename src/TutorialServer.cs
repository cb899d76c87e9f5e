/*
 * Runs a scripted five-turn tutorial match in place of a live battle server, moving through the
 * phases of a TutorialState machine. The constructor loads the info panels, wires the skip and
 * deck buttons, registers one or more handlers for each phase in InitTutorialState and starts the
 * first phase. Handlers show or hide info panels, play character dialogue, highlight the card to
 * drag, or send a fixed series of battle events; those that finish a step call NextPhase, while
 * waiting phases leave the advance to WaitTap, WaitDeckSelect or the Cs input methods.
 * CsEntrantDropCardAction accepts only the drop each phase expects, and every Sc method forwards
 * to BattleServer.Instance, with HP and score kept as running totals in TutorialHP and TutorialSP.
 * Much of the on-screen work is queued on BattleController.Instance.Commands rather than done at
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using TutorialPhraseManager = ConstPhrase.TutorialPhraseManager;
using Unlight.Network;

public class TutorialServer : Server, IBattleServer
{
    // Singleton Instance
    private static TutorialServer mInstance = null;

    protected Unlight.Network.BattleCommand command;

    int nonActiveCount = 0;

    bool isLogin = false;

    /// <summary>
    /// Needs the scene objects "Entrants", "BattleUICanvas", "skipbtn" and "Deck1" to "Deck3" to
    /// exist already, because GameObject.Find returns null for a missing one and the chained
    /// GetComponent call then throws. The last three statements must keep their order: state is
    /// created, every phase handler is registered, and only then does NextPhase(true) start the
    /// first phase.
    /// </summary>
    protected TutorialServer( ) : base( )
    {
        entrant = GameObject.Find("Entrants").GetComponent<EntrantManager>().Entrant;
        string path = "Prefabs/tutorial/";
        // CanvasGroup 作製
        tutorialInfoCanvas = GameObject.Instantiate( Resources.Load<CanvasGroup>( path + "tutorialCanvas" ) );
        // SetParent places the canvas as the last child of BattleUICanvas; the next two lines move
        // it back one place, so the child that was last before stays after it and is drawn over
        // the tutorial panels.
        tutorialInfoCanvas.transform.SetParent( GameObject.Find( "BattleUICanvas" ).transform, false );
        var siblingIndex = tutorialInfoCanvas.transform.GetSiblingIndex() - 1;
        tutorialInfoCanvas.transform.SetSiblingIndex( siblingIndex );

        // 説明用プレハブ ロード
        tutorialInfos = new GameObject[6];
        for ( int i = 0; i < tutorialInfos.Length; i++ )
        {
            // The prefab name ends in a letter taken from the loop index: i = 0 gives 'a' and
            // "tutorial_a", i = 5 gives 'f' and "tutorial_f". Panel index and letter therefore
            // match the num passed to ShowTutorialInfo and HideTutorialInfo.
            var srcObj = Resources.Load<GameObject>( path + "tutorial_" + ( char )( 'a' + i ) );
            tutorialInfos[i] = GameObject.Instantiate( srcObj );
            tutorialInfos[i].transform.SetParent( tutorialInfoCanvas.transform, false );
            Resources.UnloadAsset( srcObj );
        }

        // スキップボタン
        GameObject.Find("skipbtn").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnSklip);

        // デッキ選択
        GameObject.Find("Deck1").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnDeck1);
        GameObject.Find("Deck2").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnDeck2);
        GameObject.Find("Deck3").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnDeck3);

        // Starts at 1, so only the first panel stays active; the show and hide coroutines switch
        // the other five on and off later.
        for( int i = 1; i < tutorialInfos.Length; i++ )
        {
            tutorialInfos[i].SetActive( false );
        }
        
        // チュートリアル台詞
        tutorialPhraseManager = new TutorialPhraseManager();

        this.serverName = "Tutorial";
        command = new Unlight.Network.BattleCommand();

        Debug.Log( "Create TutorialServer GameObject instance." );

        state = new TutorialState();
        InitTutorialState();
        state.NextPhase( true );
    }

    public bool IsLogin
    {
        get
        {
            return isLogin;
        }
    }

    // Instance
    public static TutorialServer Instance
    {
        get
        {
            // Creates the server on first read and stores it in mInstance, so every later read
            // returns the same object and the constructor's scene lookups and button listeners are
            // set up once.
            var result = mInstance;
            if ( result == null )
            {
                result = new TutorialServer();
            }

            mInstance = result;

            return result;
        }
    }

    /// <summary>
    /// Coroutines here run on SteadMonoBehaviour.Instance, so they last only as long as that object
    /// does.
    /// </summary>
    Coroutine StartCoroutine( System.Collections.IEnumerator func )
    {
        return SteadMonoBehaviour.Instance.StartCoroutine( func );
    }

    /// <summary>
    /// Starts nothing now: it appends a call to BattleController.Instance.Commands. A C# iterator
    /// runs none of its body until it is first advanced, so everything inside func (for TalkManage,
    /// the AllOff call and the phrase timing too) waits until Commands is invoked.
    /// </summary>
    void AddCommandCoroutine( System.Collections.IEnumerator func )
    {
        BattleController.Instance.Commands += () => { StartCoroutine( func ); };
    }

    #region state
    /// <summary>
    /// Public phase machine that the whole script runs on; CsBattleOk, OnDeck, IsEndTurnEnable and
    /// the drop and cancel handlers all branch on its phase.
    /// </summary>
    public TutorialState state;

    /// <summary>
    /// Assigned in TutorialReady, so Talk and TalkEnd depend on the Ready phase having run first;
    /// before that it is null.
    /// </summary>
    CharaTalk charaTalk;
    TutorialPhraseManager tutorialPhraseManager;

    /// <summary>
    /// These IDs fill initSupply, appear in the turn hands, and are the only cards that the Bash
    /// and T drop phases accept.
    /// </summary>
    const int BashCardID = 1000;    // バッシュ
    const int TCardID = 1105;   // T
    const int HellCardID = 1310;    // ヘルハウンド

    /// <summary>
    /// Count crystal drops (card 1) in the Turn3DropRump and Turn4DropCrystal phases. Once a count
    /// reaches 3, the next highlight moves to another target. Nothing resets them; they are only
    /// incremented.
    /// </summary>
    int turn3DropedCrystalCount = 0;
    int turn4DropedCrystalCount = 0;

    Entrant entrant;

    // 説明用プレハブ
    GameObject[] tutorialInfos;
    // 説明用プレハブ キャンバスグループ
    CanvasGroup tutorialInfoCanvas;

    /// <summary>
    /// The skip button sets this at any time, but it is read only when the HideInfo1 fade finishes,
    /// so a press after that point changes nothing.
    /// </summary>
    bool tutorialSkip = false;

    /// <summary>
    /// Works together with selectDeckNum as a two-step deck choice. A deck button sets the number
    /// and clears this flag, the Yes reply sets the flag, and WaitDeckSelect waits for both a
    /// number other than -1 and a true flag.
    /// </summary>
    bool selectDeckOK = false;

    /// <summary>
    /// True only in the five PushEndTurn phases; every drop, talk or other phase returns false.
    /// </summary>
    public bool IsEndTurnEnable()
    {
        bool result = false;
        switch (state.phase)
        {
            case TutorialState.Phase.Turn1PushEndTurn:
            case TutorialState.Phase.Turn2PushEndTurn:
            case TutorialState.Phase.Turn3PushEndTurn:
            case TutorialState.Phase.Turn4PushEndTurn:
            case TutorialState.Phase.Turn5PushEndTurn:
                result = true;
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// Holds one row per part kind, as the inline labels show. GetTutorialRandomAvatarPartsSet
    /// takes one entry from each row, so the number of rows sets the length of its result.
    /// </summary>
    int[][] tutorialAvatarParts =
    {
        /* Hair    */ IntA( 1, 2, 3 ),
        /* Front   */ IntA( 6, 315,316,317,318,437,    323,324,325,326,327,438,    332,333,334,335,336,439,    341,342,343,344,345,440 ),
        /* Eye     */ IntA( 7, 350,351,352,353,354,355,356, 363,364,365,366,367,368,369,370, 375,376,377,378,379,380,381,382, 428 ),
        /* Skin    */ IntA( 8, 429,430 ),
        /* Beard   */ IntA( 9 ),
        /* Tattoo  */ IntA( 10, 11, 12, 13 ),
        /* Ears    */ IntA( 14 ),
    };
    /// <summary>
    /// Builds one part ID per row of tutorialAvatarParts in row order, so the result has seven
    /// entries. UnityEngine.Random.Range with int arguments excludes the upper bound, so idx runs
    /// from 0 to size - 1. For example, the Hair row has size 3 and yields 1, 2 or 3, while the
    /// Beard and Ears rows hold a single entry and always yield 9 and 14.
    /// </summary>
    public int[] GetTutorialRandomAvatarPartsSet()
    {
        var list = new List<int>();
        for( int i = 0; i < tutorialAvatarParts.Length; i++ )
        {
            var size = tutorialAvatarParts[i].Length;
            var idx = UnityEngine.Random.Range( 0, size );
            list.Add( tutorialAvatarParts[i][idx] );
        }
        return list.ToArray();
    }

    /// <summary>
    /// -1 means no deck is chosen. OnDeck sets it to 0, 1 or 2, and OnSelectNo puts it back to -1.
    /// </summary>
    int selectDeckNum = -1;

    /// <summary>
    /// Only records the request; HideTutorialInfo acts on it when HideInfo1 ends.
    /// </summary>
    private void OnSklip()
    {
        Debug.LogError("OnSklip");
        tutorialSkip = true;
    }

    private void OnDeck1()
    {
        OnDeck(0);
    }

    private void OnDeck2()
    {
        OnDeck(1);
    }

    private void OnDeck3()
    {
        OnDeck(2);
    }

    /// <summary>
    /// Ignores presses outside WaitDeckSelect. num (0 to 2, from the three deck buttons) indexes
    /// DeckSelectTitle and DeckSelectInfo, and the alert's Yes and No callbacks settle the choice.
    /// Clearing selectDeckOK first stops a Yes given for an earlier deck from carrying over to this
    /// one.
    /// </summary>
    private void OnDeck(int num)
    {
        if (state.phase != TutorialState.Phase.WaitDeckSelect)
        {
            return;
        }
        Debug.LogError("OnDeck" + num);
        selectDeckNum = num;
        selectDeckOK = false;
        Alerter.Instance.Show(TutorialPhraseManager.DeckSelectTitle[num],TutorialPhraseManager.DeckSelectInfo[num], Alerter.Buttons.YesNo ,OnSelectYes,OnSelectNo);
    }
    /// <summary>
    /// Confirms the deck stored by the last OnDeck; WaitDeckSelect picks it up on its next frame.
    /// </summary>
    private void OnSelectYes()
    {
        selectDeckOK = true;
    }

    /// <summary>
    /// Resets both halves of the choice, so WaitDeckSelect keeps waiting until another deck is
    /// picked and confirmed.
    /// </summary>
    private void OnSelectNo()
    {
        selectDeckNum = -1;
        selectDeckOK = false;
    }

    /// <summary>
    /// Binds handlers to phases; several lines for one phase add several handlers in the order
    /// written. A drop phase usually highlights its target and turns input on with AllOn, and the
    /// talk phase after it first stops the highlight. Phases named in CsEntrantDropCardAction but
    /// absent here, such as Turn1DropCrystal2 or Turn3DropRump2, get no handler and are entered and
    /// left only by accepted drops.
    /// </summary>
    void InitTutorialState()
    {
        state.AddCommand(TutorialState.Phase.ShowInfo1, ShowTutorialInfo1 );
        state.AddCommand(TutorialState.Phase.ShowInfo2, ShowTutorialInfo2 );
        state.AddCommand(TutorialState.Phase.ShowInfo3, ShowTutorialInfo3 );
        state.AddCommand(TutorialState.Phase.ShowInfo4, ShowTutorialInfo4 );
        state.AddCommand(TutorialState.Phase.ShowInfo5, ShowTutorialInfo5 );
        state.AddCommand(TutorialState.Phase.ShowInfo6, ShowTutorialInfo6 );
        state.AddCommand(TutorialState.Phase.HideInfo1, HideTutorialInfo1 );
        state.AddCommand(TutorialState.Phase.HideInfo2, HideTutorialInfo2 );
        state.AddCommand(TutorialState.Phase.HideInfo3, HideTutorialInfo3 );
        state.AddCommand(TutorialState.Phase.HideInfo4, HideTutorialInfo4 );
        state.AddCommand(TutorialState.Phase.HideInfo5, HideTutorialInfo5 );
        state.AddCommand(TutorialState.Phase.HideInfo6, HideTutorialInfo6 );
        state.AddCommand(TutorialState.Phase.WaitTap, WaitTutorialInfo1 );
        state.AddCommand(TutorialState.Phase.WaitDeckSelect, WaitTutorialInfo6);

        // Ready gets two handlers, first making the entrant untouchable and then setting up the
        // match. Turn1DropCrystal1 later turns untouchable off.
        state.AddCommand(TutorialState.Phase.Ready, () => { ScEntrantUntouchableOnEvent(); });
        state.AddCommand(TutorialState.Phase.Ready, TutorialReady );

        state.AddCommand(TutorialState.Phase.Turn1Talk1, Turn1Talk1 );
        state.AddCommand(TutorialState.Phase.Turn1PopTable, Turn1PopTable );
        state.AddCommand(TutorialState.Phase.Turn1Talk2, Turn1Talk2 );
        state.AddCommand(TutorialState.Phase.Turn1Talk2_, Turn1Talk2_ );
        state.AddCommand(TutorialState.Phase.Turn1Talk2__, Turn1Talk2__ );
        state.AddCommand(TutorialState.Phase.Turn1Dice, Turn1Dice );
        state.AddCommand(TutorialState.Phase.Turn1Talk3, Turn1Talk3 );
        state.AddCommand(TutorialState.Phase.Turn1DrawHand, Turn1DrawHand );
        state.AddCommand(TutorialState.Phase.Turn1Talk4, Turn1Talk4 );
        // First point where input is switched on. AllOn, untouchable off and a highlight from hand
        // card 0 to table figure 2 together mark the target that CsEntrantDropCardAction checks
        // for Turn1DropCrystal1.
        state.AddCommand(TutorialState.Phase.Turn1DropCrystal1, AllOn );
        state.AddCommand(TutorialState.Phase.Turn1DropCrystal1, () => { ScEntrantUntouchableOffEvent(); } );
        state.AddCommand(TutorialState.Phase.Turn1DropCrystal1, () => { PlayTargetCardEffect( 0, 1, 2 ); } );
        state.AddCommand(TutorialState.Phase.Turn1Talk5, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn1Talk5, Turn1Talk5 );
        state.AddCommand(TutorialState.Phase.Turn1DropKnife1, () => { PlayTargetCardEffect( 0, 1, 0 ); } );
        state.AddCommand(TutorialState.Phase.Turn1DropKnife1, AllOn );
        state.AddCommand(TutorialState.Phase.Turn1Talk6, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn1Talk6, Turn1Talk6 );
        // The first end-turn phase marks the end-turn button instead of a card, and Turn1Talk7
        // stops that mark. The later PushEndTurn phases register only AllOn.
        state.AddCommand(TutorialState.Phase.Turn1PushEndTurn, PlayTargetMarkEffectEndTurn );
        state.AddCommand(TutorialState.Phase.Turn1PushEndTurn, AllOn );
        state.AddCommand(TutorialState.Phase.Turn1Talk7, StopTargetMarkEffect );
        state.AddCommand(TutorialState.Phase.Turn1Talk7, Turn1Talk7 );
        state.AddCommand(TutorialState.Phase.Turn1Talk8, Turn1Talk8 );
        state.AddCommand(TutorialState.Phase.Turn1Talk9, Turn1Talk9 );
        state.AddCommand(TutorialState.Phase.Turn1LongSwordPurchase, Turn1LongSwordPurchase );
        state.AddCommand(TutorialState.Phase.Turn1MonsterBattle, Turn1MonsterBattle );
        state.AddCommand(TutorialState.Phase.Turn1Finish, Turn1Finish );

        state.AddCommand(TutorialState.Phase.Turn2Talk1, Turn2Talk1 );
        state.AddCommand(TutorialState.Phase.Turn2Dice, Turn2Dice );
        state.AddCommand(TutorialState.Phase.Turn2Talk2, Turn2Talk2 );
        state.AddCommand(TutorialState.Phase.Turn2Draw, Turn2Draw );
        state.AddCommand(TutorialState.Phase.Turn2Talk3, Turn2Talk3 );
        // dist 2 aims at supply card 0, matching the Turn2DropCrystal check of dist_type 2 and
        // dist_index 0.
        state.AddCommand(TutorialState.Phase.Turn2DropCrystal1, () => { PlayTargetCardEffect( 0, 2, 0 ); } );
        state.AddCommand(TutorialState.Phase.Turn2DropCrystal1, AllOn );
        state.AddCommand(TutorialState.Phase.Turn2ItemGet, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn2ItemGet, Turn2ItemGet );
        state.AddCommand(TutorialState.Phase.Turn2Talk4, Turn2Talk4 );
        state.AddCommand(TutorialState.Phase.Turn2DropLongSword, () => { PlayTargetCardEffect( 2, 1, 0 ); } );
        state.AddCommand(TutorialState.Phase.Turn2DropLongSword, AllOn );
        state.AddCommand(TutorialState.Phase.Turn2Talk5, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn2Talk5, Turn2Talk5 );
        state.AddCommand(TutorialState.Phase.Turn2DropKnife2, AllOn );
        state.AddCommand(TutorialState.Phase.Turn2DropKnife2, () => { PlayTargetCardEffect( 0, 1, 2 ); } );
        state.AddCommand(TutorialState.Phase.Turn2Talk6, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn2Talk6, Turn2Talk6 );
        state.AddCommand(TutorialState.Phase.Turn2PushEndTurn, AllOn );
        state.AddCommand(TutorialState.Phase.Turn2MonsterBattle, Turn2MonsterBattle );
        state.AddCommand(TutorialState.Phase.Turn2Talk7, Turn2Talk7 );
        state.AddCommand(TutorialState.Phase.Turn2Talk7_, Turn2Talk7_ );
        state.AddCommand(TutorialState.Phase.Turn2Finish, Turn2Finish );

        state.AddCommand(TutorialState.Phase.Turn3Talk1, Turn3Talk1 );
        state.AddCommand(TutorialState.Phase.Turn3PoPAI, Turn3PoPAI );
        state.AddCommand(TutorialState.Phase.Turn3Talk2, Turn3Talk2 );
        state.AddCommand(TutorialState.Phase.Turn3Talk2_, Turn3Talk2_ );
        state.AddCommand(TutorialState.Phase.Turn3Talk3, Turn3Talk3 );
        // Arguments are (handIdx, dist, index); here the highlight runs from hand card 4 to table
        // figure 2, where the Turn3DropBash check expects the Bash card.
        state.AddCommand(TutorialState.Phase.Turn3DropBash, () => { PlayTargetCardEffect( 4, 1, 2 ); } );
        state.AddCommand(TutorialState.Phase.Turn3DropBash, AllOn );
        state.AddCommand(TutorialState.Phase.Turn3Talk4, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn3Talk4, Turn3Talk4 );
        state.AddCommand(TutorialState.Phase.Turn3DropPoison, () => { PlayTargetCardEffect( 4, 2, 1 ); } );
        state.AddCommand(TutorialState.Phase.Turn3DropPoison, AllOn );
        state.AddCommand(TutorialState.Phase.Turn3Talk5, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn3Talk5, Turn3Talk5 );
        state.AddCommand(TutorialState.Phase.Turn3DropRump1, () => { PlayTargetCardEffect( 0, 1, 0 ); } );
        state.AddCommand(TutorialState.Phase.Turn3DropRump1, AllOn );
        state.AddCommand(TutorialState.Phase.Turn3Talk6, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn3Talk6, Turn3Talk6 );
        state.AddCommand(TutorialState.Phase.Turn3PushEndTurn, AllOn );
        state.AddCommand(TutorialState.Phase.Turn3Talk7, Turn3Talk7 );
        state.AddCommand(TutorialState.Phase.Turn3PurchaseBoth, Turn3PurchaseBoth );
        state.AddCommand(TutorialState.Phase.Turn3Talk8, Turn3Talk8 );
        state.AddCommand(TutorialState.Phase.Turn3LongSwordPurchase, Turn3LongSwordPurchase );
        state.AddCommand(TutorialState.Phase.Turn3Talk9, Turn3Talk9 );
        state.AddCommand(TutorialState.Phase.Turn3MonsterBattle, Turn3MonsterBattle );
        state.AddCommand(TutorialState.Phase.Turn3Talk10, Turn3Talk10 );
        state.AddCommand(TutorialState.Phase.Turn3Finish, Turn3Finish );

        state.AddCommand(TutorialState.Phase.Turn4Talk1, Turn4Talk1 );
        // Runs from hand card 0 to supply card 1; after three crystals, CsEntrantDropCardAction
        // moves the start to hand card 2.
        state.AddCommand(TutorialState.Phase.Turn4DropCrystal1, () => { PlayTargetCardEffect( 0, 2, 1 ); } );
        state.AddCommand(TutorialState.Phase.Turn4DropCrystal1, AllOn );
        state.AddCommand(TutorialState.Phase.Turn4ItemGet, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn4ItemGet, Turn4ItemGet );
        state.AddCommand(TutorialState.Phase.Turn4Talk2, Turn4Talk2 );
        state.AddCommand(TutorialState.Phase.Turn4Finish, Turn4Finish );

        state.AddCommand(TutorialState.Phase.Turn5Talk1, Turn5Talk1 );
        state.AddCommand(TutorialState.Phase.Turn5DropT, () => { PlayTargetCardEffect( 4, 2, 2 ); } );
        state.AddCommand(TutorialState.Phase.Turn5DropT, AllOn );
        state.AddCommand(TutorialState.Phase.Turn5Talk2, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn5Talk2, Turn5Talk2 );
        // Bash and the long sword are both led from hand card 3 to table figure 1, the figure the
        // turn-5 drop checks require.
        state.AddCommand(TutorialState.Phase.Turn5DropBash, () => { PlayTargetCardEffect( 3, 1, 1 ); } );
        state.AddCommand(TutorialState.Phase.Turn5DropBash, AllOn );
        state.AddCommand(TutorialState.Phase.Turn5Talk3, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn5Talk3, Turn5Talk3 );
        state.AddCommand(TutorialState.Phase.Turn5DropLongSword, () => { PlayTargetCardEffect( 3, 1, 1 ); } );
        state.AddCommand(TutorialState.Phase.Turn5DropLongSword, AllOn );
        state.AddCommand(TutorialState.Phase.Turn5Talk4, StopTargetCardEffect );
        state.AddCommand(TutorialState.Phase.Turn5Talk4, Turn5Talk4 );
        state.AddCommand(TutorialState.Phase.Turn5PushEndTurn, AllOn );
        state.AddCommand(TutorialState.Phase.Turn5MonsterBattle, Turn5MonsterBattle );
        state.AddCommand(TutorialState.Phase.Turn5Talk5, Turn5Talk5 );
        state.AddCommand(TutorialState.Phase.Turn5Finish, Turn5Finish );
        state.AddCommand(TutorialState.Phase.Turn5Talk6, Turn5Talk6 );
        state.AddCommand(TutorialState.Phase.Turn5Talk6_, Turn5Talk6_ );
        state.AddCommand(TutorialState.Phase.Turn5Talk6__, Turn5Talk6__ );

        state.AddCommand(TutorialState.Phase.End, TutorialEnd );
    }

    /// <summary>
    /// Shorthand for a highlight that starts at hand card 0.
    /// </summary>
    void PlayTargetCardEffect( int dist, int index )
    {
        PlayTargetCardEffect( 0, dist, index );
    }

    /// <summary>
    /// Stops any running highlight first, so only one shows at a time. The start is hand card
    /// handIdx shifted 1 unit along -z. dist 1 aims 1 unit above table figure index, and any other
    /// value aims 0.5 along -z from supply card index. For example, (0, 1, 2) runs from hand card 0
    /// to above figure 2, and (4, 2, 2) runs from hand card 4 to supply card 2.
    /// </summary>
    void PlayTargetCardEffect( int handIdx, int dist, int index )
    {
        StopTargetCardEffect();
        var fromPos = entrant.GetHand().GetCard(handIdx).transform.position - Vector3.forward;
        var fromRot = Quaternion.identity;

        var toPos = dist == 1 ? entrant.GetTable().GetFigure( index ).transform.position + Vector3.up * 1f : entrant.GetSupply().GetCard( index ).transform.position - Vector3.forward * 0.5f;
        var toRot = Quaternion.identity;

        BattleController.Instance.PlayTutorialCardEffect( fromPos, fromRot, toPos, toRot );
    }

    void StopTargetCardEffect()
    {
        BattleController.Instance.StopTutorialCardEffect();
    }

    /// <summary>
    /// Places the mark at the end-turn button position that the entrant reports.
    /// </summary>
    void PlayTargetMarkEffectEndTurn()
    {
        var pos = entrant.GetTurnEndButtonPos();
        BattleController.Instance.PlayTutorialMarkEffect( pos );
    }

    void StopTargetMarkEffect()
    {
        BattleController.Instance.StopTutorialMarkEffect();
    }

    /// <summary>
    /// ShowTutorialInfo1 to 6 and HideTutorialInfo1 to 6 map to panel indices 0 to 5. Each one only
    /// starts the coroutine, which advances the phase when its fade ends.
    /// </summary>
    void ShowTutorialInfo1()
    {
        StartCoroutine( ShowTutorialInfo( 0 ) );
    }
    void ShowTutorialInfo2()
    {
        StartCoroutine( ShowTutorialInfo( 1 ) );
    }
    void ShowTutorialInfo3()
    {
        StartCoroutine( ShowTutorialInfo( 2 ) );
    }
    void ShowTutorialInfo4()
    {
        StartCoroutine( ShowTutorialInfo( 3 ) );
    }
    void ShowTutorialInfo5()
    {
        StartCoroutine( ShowTutorialInfo( 4 ) );
    }
    void ShowTutorialInfo6()
    {
        StartCoroutine( ShowTutorialInfo( 5 ) );
    }

    void HideTutorialInfo1()
    {
        StartCoroutine( HideTutorialInfo( 0 ) );
    }
    void HideTutorialInfo2()
    {
        StartCoroutine( HideTutorialInfo( 1 ) );
    }
    void HideTutorialInfo3()
    {
        StartCoroutine( HideTutorialInfo( 2 ) );
    }
    void HideTutorialInfo4()
    {
        StartCoroutine( HideTutorialInfo( 3 ) );
    }
    void HideTutorialInfo5()
    {
        StartCoroutine( HideTutorialInfo( 4 ) );
    }
    void HideTutorialInfo6()
    {
        StartCoroutine( HideTutorialInfo( 5 ) );
    }

    void WaitTutorialInfo1()
    {
        StartCoroutine( WaitTap() );
    }
    void WaitTutorialInfo6()
    {
        StartCoroutine(WaitDeckSelect());
    }

    /// <summary>
    /// Activates panel num, then fades the whole tutorialInfoCanvas alpha to 1 over 0.2 seconds
    /// with DOTween, polling once per frame until the tween stops. NextPhase comes only after the
    /// fade, so the next handler never overlaps it. The fade acts on the shared canvas, so all
    /// active panels fade together.
    /// </summary>
    System.Collections.IEnumerator ShowTutorialInfo( int num )
    {
        var fade = 0.2f;
        tutorialInfos[num].SetActive( true );
        var t = tutorialInfoCanvas.DOFade( 1, fade );
        while( t.IsPlaying() ) yield return 0;

        state.NextPhase( true );
    }

    /// <summary>
    /// GetMouseButtonUp(0) is true only in the frame the left button is released, so the loop
    /// catches that frame and then advances.
    /// </summary>
    System.Collections.IEnumerator WaitTap()
    {
        while( Input.GetMouseButtonUp( 0 ) == false ) yield return 0;

        state.NextPhase( true );
    }

    /// <summary>
    /// Waits until a deck is both picked and confirmed, then stores the index (0 to 2) as
    /// Player.StarterDeck and advances. A No reply resets the number, so the loop keeps waiting.
    /// </summary>
    System.Collections.IEnumerator WaitDeckSelect()
    {
        while (selectDeckNum == -1 || selectDeckOK == false ) yield return 0;
        Debug.Log("selected:" + selectDeckNum);
        Unlight.Models.Player.Instance.StarterDeck = selectDeckNum;

        state.NextPhase( true );
    }

    /// <summary>
    /// Fades the canvas to 0 over 0.2 seconds before deactivating panel num, so the panel
    /// disappears only once it is invisible. Leaving HideInfo1 with the skip flag set jumps
    /// straight to ShowInfo6 and skips whatever phases lie between. Every other hide advances by
    /// one phase.
    /// </summary>
    System.Collections.IEnumerator HideTutorialInfo( int num )
    {
        var fade = 0.2f;
        var t = tutorialInfoCanvas.DOFade( 0, fade );
        while( t.IsPlaying() ) yield return 0;
        tutorialInfos[num].SetActive( false );

        if ( state.phase == TutorialState.Phase.HideInfo1 && tutorialSkip )
        {
            state.GotoPhase( TutorialState.Phase.ShowInfo6, true );
        }
        else
        {
            state.NextPhase( true );
        }
    }

    /// <summary>
    /// Makes the same jump as the skip branch in HideTutorialInfo, but without any fade.
    /// </summary>
    void GoSkip()
    {
        state.GotoPhase( TutorialState.Phase.ShowInfo6, true );
    }

    /// <summary>
    /// Sets up the match without a server. It stores the supply characters, sets MatchRoomID to 1,
    /// and sends ScMatchOk and ScGameStart. Entrant UIs 1 to 3 are then hidden through Commands
    /// with a 0.01-second duration; Turn3PoPAI shows entrant 1 again later.
    /// </summary>
    void TutorialReady()
    {
        charaTalk = GameObject.Find( "TalkChara" ).GetComponent<CharaTalk>();

        Unlight.Models.Player.Instance.CurrentSupplyCharaIDs = initSupplyChara;

        Unlight.Models.Player.Instance.MatchRoomID = 1;

        // entrantSize is 2, while each per-avatar array carries four entries and avatarNames joins
        // the first two tutorial names. The avatar HPs of 50 equal the starting values in
        // TutorialHP.
        int entrantSize = 2;
        int[] avatarIds = {1,2,3,4};
        string avatarNames = ConstPhrase.TutorialCharaNames[0] + ", " + ConstPhrase.TutorialCharaNames[1];
        int[] avatarHps = {50,50,50,50};
        int[] avatarMaxHps = {50,50,50,50};
        int[] avatarAiIndex = {-1,-1,-1,-1};
        int stageId = 1;
        int maxTurn = 5;
        int turn = 0;
        int tableCardNum = 12;
        int[] tableCards = new int[0];
        int tableCardMax = 3;
        int[] tableHp = new int[0];
        int graveNum = 0;
        int[] supplyCards = initSupply;
        int[] handCards = new int[0];
        int handDecksNum = 8;
        int usedNum = 8;

        // All four locals refer to the one initAllCard array; the assignments copy nothing.
        int[] allCard0 = initAllCard;
        int[] allCard1 = initAllCard;
        int[] allCard2 = initAllCard;
        int[] allCard3 = initAllCard;

        // yourNo is 0. The arguments follow ScMatchOk's parameter order, in which tableCardMax
        // comes before tableCards and tableCardNum after them, unlike the order of the locals
        // above.
        ScMatchOk( entrantSize, avatarIds, avatarNames, avatarHps, avatarMaxHps, avatarAiIndex, stageId, maxTurn, turn, tableCardMax, tableCards, tableCardNum, tableHp, allCard0, allCard1, allCard2, allCard3, graveNum, 0, supplyCards, handCards, handDecksNum, usedNum );

        ScGameStart();

        BattleController.Instance.Commands += () =>
        {
            entrant.HideEntrantUI( 1, 0.01f );
        };
        BattleController.Instance.Commands += () =>
        {
            entrant.HideEntrantUI( 2, 0.01f );
        };
        BattleController.Instance.Commands += () =>
        {
            entrant.HideEntrantUI( 3, 0.01f );
        };
    }

    /// <summary>
    /// Only this talk waits 2 seconds before its first line, and Turn5Talk6 waits 5.5; the others
    /// start at once. Each talk runs through Commands and advances the phase itself once the
    /// dialogue closes.
    /// </summary>
    void Turn1Talk1()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_1, 2f ) );
    }
    void Turn1Talk2()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_2 ) );
    }
    void Turn1Talk2_()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_2_ ) );
    }
    void Turn1Talk2__()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_2__ ) );
    }
    void Turn1Talk3()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_3 ) );
    }
    void Turn1Talk4()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_4 ) );
    }
    void Turn1Talk5()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_5 ) );
    }
    void Turn1Talk6()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_6 ) );
    }
    void Turn1Talk7()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_7 ) );
    }
    void Turn1Talk8()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_8 ) );
    }
    void Turn1Talk9()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing1_9 ) );
    }

    /// <summary>
    /// Advances one phase and sends no battle event; InitTutorialState binds it to no phase.
    /// </summary>
    public void Turn1ItemGet()
    {
        state.NextPhase( true );
    }

    /// <summary>
    /// Sends all-zero index and card arrays, then draws turn1Table, pairing each card with the
    /// index at the same position in turn1TableIdx: card 10000 at index 0 and card 6 at index 2.
    /// Unlike the talk handlers, it advances right away.
    /// </summary>
    void Turn1PopTable()
    {
        ScTableUpdateCardsIndexEvent( IntA( 0, 0, 0 ), IntA( 0, 0, 0 ) );
        ScTableDrawCardsEvent( turn1Table, turn1TableIdx );

        state.NextPhase( true );
    }

    /// <summary>
    /// Opens turn 1 and shows the shared dice 4, 1 and 3 from turn1Dice.
    /// </summary>
    void Turn1Dice()
    {
        Debug.LogError( "CsBattleOk" );
        ScGameTurnStart( 1 );
        ScGameOpenCommonDice( turn1Dice );

        state.NextPhase( true );
    }

    /// <summary>
    /// Deals turn1Hand (three of card 1, two of card 5) and then switches input off, so nothing can
    /// be dragged until Turn1DropCrystal1 turns it on again.
    /// </summary>
    void Turn1DrawHand()
    {
        ScEntrantDrawCardEvent( turn1Hand );
        ScGameDrawEntrantsCards();
        AllOff();

        state.NextPhase( true );
    }

    /// <summary>
    /// Resolves pile 2, where the three Turn1DropCrystal drops went. Each opened card is card 1 for
    /// entrant 0, and ++graveInc passes 1, 2 and 3 in turn. TutorialSP[0] goes from 0 to 1, then
    /// card 6 is added to entrant 0 and reported as an artifact at index 2.
    /// </summary>
    void Turn1LongSwordPurchase()
    {
        int graveInc = 0;

        ScTableStartPileCardEvent( 2 );
        ScTableOpenPileCardEvent( 2, 1, 0, ++graveInc );
        ScTableOpenPileCardEvent( 2, 1, 0, ++graveInc );
        ScTableOpenPileCardEvent( 2, 1, 0, ++graveInc );
        ScTableEndPileCardEvent( 2 );
        ScEntrantUpdateSherdPointEvent( 0, TutorialSP[0] += 1 );

        ScEntrantIncCardEvent( 0, 6 );
        ScEntrantGotArtifactEvent( 0, 6, 2 );

        ScGamePurchaseResult();

        state.NextPhase( true );
    }

    /// <summary>
    /// Fights on pile 0, where the two Turn1DropKnife drops went. monsterHp goes 2 → 1 → 0, and
    /// each hit adds 1 to TutorialSP[0]; the first hit also costs entrant 0 one HP (50 → 49). The
    /// defeat adds 2 more, so the score goes 1 → 2 → 3 → 5.
    /// </summary>
    void Turn1MonsterBattle()
    {
        int graveInc = 0;
        int monsterHp = 2;

        ScTableStartPileCardEvent( 0 );
        ScTableOpenPileCardEvent( 0, 5, 0, ++graveInc );
        ScTableDamageCardEvent( 0, 1, 0, 0, 0 );
        ScTableUpdateCardHpEvent( 0, --monsterHp );
        ScEntrantUpdateSherdPointEvent( 0, TutorialSP[0] += 1 );
        ScEntrantDamageEvent( 0, 1, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( 0, TutorialHP[0] -= 1 );

        ScTableOpenPileCardEvent( 0, 5, 0, ++graveInc );
        ScTableDamageCardEvent( 0, 1, 0, 0, 0 );
        ScTableUpdateCardHpEvent( 0, --monsterHp );
        ScEntrantUpdateSherdPointEvent( 0, TutorialSP[0] += 1 );
        ScEntrantDefeatMonsterEvent( 0, 1, 10000, 0 );
        ScTableEndPileCardEvent( 0 );

        ScEntrantUpdateSherdPointEvent( 0, TutorialSP[0] += 2 );

        ScGameBattleResult();

        state.NextPhase( true );
    }

    /// <summary>
    /// Replaces the table with turn2Table (10001 at index 0, 10002 at index 2), clears the hand
    /// with 1, 1, 1, 5, 5 reported as dropped and 6 as gained, closes turn 1 and opens turn 2, all
    /// in one handler.
    /// </summary>
    void Turn1Finish()
    {
        ScTableDrawCardsEvent( turn2Table, turn2TableIdx );

        ScEntrantClearHandEvent( 0, IntA(), IntA( 1, 1, 1, 5, 5 ), IntA( 6 ) );
        ScGameClearEntrantsCards();
        ScGameFinishTurn();

        ScGameTurnStart( 2 );

        state.NextPhase( true );
    }

    void Turn2Talk1()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing2_1 ) );
    }
    void Turn2Talk2()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing2_2 ) );
    }
    void Turn2Talk3()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing2_3 ) );
    }
    void Turn2Talk4()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing2_4 ) );
    }
    void Turn2Talk5()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing2_5 ) );
    }
    void Turn2Talk6()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing2_6 ) );
    }
    void Turn2Talk7()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing2_7 ) );
    }
    void Turn2Talk7_()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing2_7_ ) );
    }

    /// <summary>
    /// Shows dice 5, 2 and 5, powers on card 10002, and gives entrant 0 card 10 through both
    /// ScEntrantIncCardEvent and ScEntrantGotCardEvent.
    /// </summary>
    void Turn2Dice()
    {
        ScGameOpenCommonDice( turn2Dice );
        ScTableCardPowerOnEvent( 10002, 3, 0 );
        ScEntrantIncCardEvent( 0, 10 );
        ScEntrantGotCardEvent( 0, 10, 0, 0, 0 );

        state.NextPhase( true );
    }

    /// <summary>
    /// Deals turn2Hand, which includes card 6 gained in turn 1.
    /// </summary>
    void Turn2Draw()
    {
        ScEntrantDrawCardEvent( turn2Hand );

        state.NextPhase( true );
    }

    /// <summary>
    /// Gives entrant 0 the Bash card as an action at index 0, once the Turn2DropCrystal drops on
    /// supply card 0 are done.
    /// </summary>
    void Turn2ItemGet()
    {
        ScEntrantIncCardEvent( 0, BashCardID );
        ScEntrantGotActionEvent( 0, BashCardID, 0 );

        state.NextPhase( true );
    }

    /// <summary>
    /// Resolves two piles. On pile 0, card 6 hits for 2 (HP 3 → 1, score +2, entrant 0 loses one
    /// HP), then card 5 hits for 1 (HP 1 → 0, score +1), and the defeat adds 2; graveInc passes 2,
    /// then 3. On pile 2, card 5 hits for 1 (HP 4 → 3, score +1, one HP lost) with no defeat. From
    /// 5, TutorialSP[0] ends at 11, and TutorialHP[0] goes 49 → 47.
    /// </summary>
    void Turn2MonsterBattle()
    {
        int markIdx = 0;

        int graveInc = 0;
        int monsterHp = 3;
        ScTableStartPileCardEvent( markIdx );
        ScTableOpenPileCardEvent( markIdx, 6, 0, graveInc += 2 );
        ScTableDamageCardEvent( markIdx, 2, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= 2 );
        ScEntrantUpdateSherdPointEvent( 0, TutorialSP[0] += 2 );
        ScEntrantDamageEvent( 0, 1, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( 0, TutorialHP[0] -= 1 );

        ScTableOpenPileCardEvent( markIdx, 5, 0, graveInc += 1 );
        ScTableDamageCardEvent( markIdx, 1, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= 1 );
        ScEntrantUpdateSherdPointEvent( 0, TutorialSP[0] += 1 );
        ScEntrantDefeatMonsterEvent( markIdx, 1, 10001, 0 );
        ScEntrantUpdateSherdPointEvent( 0, TutorialSP[0] += 2 );
        ScTableEndPileCardEvent( markIdx );

        markIdx = 2;
        monsterHp = 4;
        graveInc = 0;
        ScTableStartPileCardEvent( markIdx );
        ScTableOpenPileCardEvent( markIdx, 5, 0, graveInc += 1 );
        ScTableDamageCardEvent( markIdx, 1, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= 1 );
        ScEntrantUpdateSherdPointEvent( 0, TutorialSP[0] += 1 );
        ScEntrantDamageEvent( 0, 1, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( 0, TutorialHP[0] -= 1 );
        ScTableEndPileCardEvent( markIdx );

        ScGameBattleResult();

        state.NextPhase( true );
    }

    /// <summary>
    /// Clears the turn-2 hand with 1, 1, 6, 5, 5 dropped and card 10 plus Bash gained. It then
    /// opens turn 3 with turn3Table (6 at index 0, 10004 at index 1), dice 4, 3 and 5, power on
    /// card 10004, and turn3Hand.
    /// </summary>
    void Turn2Finish()
    {
        ScTableDrawCardsEvent( turn3Table, turn3TableIdx );
        ScEntrantClearHandEvent( 0, IntA(), IntA( 1, 1, 6, 5, 5 ), IntA( 10, BashCardID ) );
        ScGameClearEntrantsCards();
        ScGameFinishTurn();

        ScGameTurnStart( 3 );

        ScGameOpenCommonDice( turn3Dice );
        ScTableCardPowerOnEvent( 10004, 3, 0 );
        ScEntrantDrawCardEvent( turn3Hand );

        state.NextPhase( true );
    }

    void Turn3Talk1()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_1 ) );
    }
    void Turn3Talk2()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_2 ) );
    }
    void Turn3Talk2_()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_2_ ) );
    }
    void Turn3Talk3()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_3 ) );
    }
    void Turn3Talk4()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_4 ) );
    }
    void Turn3Talk5()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_5 ) );
    }
    void Turn3Talk6()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_6 ) );
    }
    void Turn3Talk7()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_7 ) );
    }
    void Turn3Talk8()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_8 ) );
    }
    void Turn3Talk9()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_9 ) );
    }
    void Turn3Talk10()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing3_10 ) );
    }

    /// <summary>
    /// Shows entrant 1's UI again (it was hidden in TutorialReady) with a 0.3-second show queued on
    /// Commands; entrant 1 appears in battle events only from turn 3 on.
    /// </summary>
    void Turn3PoPAI()
    {
        BattleController.Instance.Commands += () =>
        {
            entrant.ShowEntrantUI( 1, 0.3f );
        };

        state.NextPhase( true );
    }

    /// <summary>
    /// Starts resolving pile 0 and opens six of card 1, alternating entrant 1 and entrant 0, with
    /// points 1, 1, 2, 2, 3, 3. The pile is left open; Turn3LongSwordPurchase ends it after
    /// Turn3Talk8, so the two handlers must keep that order.
    /// </summary>
    void Turn3PurchaseBoth()
    {
        int markIdx = 0;

        ScTableStartPileCardEvent( markIdx );

        ScTableOpenPileCardEvent( markIdx, 1, 1, 1 );
        ScTableOpenPileCardEvent( markIdx, 1, 0, 1 );

        ScTableOpenPileCardEvent( markIdx, 1, 1, 2 );
        ScTableOpenPileCardEvent( markIdx, 1, 0, 2 );

        ScTableOpenPileCardEvent( markIdx, 1, 1, 3 );
        ScTableOpenPileCardEvent( markIdx, 1, 0, 3 );

        state.NextPhase( true );
    }

    /// <summary>
    /// Closes pile 0 and gives card 6 to entrant 1, whose TutorialSP goes 0 → 1. Entrant 0 instead
    /// gets card 19 on its next back cards plus its card count, and Turn3Finish draws it.
    /// </summary>
    void Turn3LongSwordPurchase()
    {
        int markIdx = 0;

        ScTableEndPileCardEvent( markIdx );

        ScEntrantIncCardEvent( 1, 6 );
        ScEntrantGotArtifactEvent( 1, 6, 0 );
        ScEntrantUpdateSherdPointEvent( 1, TutorialSP[1] += 1 );

        ScEntrantAddNextBackCardEvent( 0, 19 );
        ScEntrantIncCardEvent( 0, 19 );

        ScGamePurchaseResult();

        state.NextPhase( true );
    }

    /// <summary>
    /// Fights on pile 2 starting from HP 3. entrantIdx is reassigned inside an argument list, and
    /// later calls act on that entrant. Entrant 1's card 5 hits (HP 2, entrant 1 score 2, one HP
    /// lost). Entrant 0's Bash opens with no damage to the card but costs entrant 0 one HP. Entrant
    /// 1's card 5 hits again (HP 1, score 3, one HP lost). Finally entrant 0's card 5 hits (HP 0,
    /// entrant 0 score 11 → 12), and the defeat is reported.
    /// </summary>
    void Turn3MonsterBattle()
    {
        int monsterIdx = 2;
        int monsterHP = 3;
        int entrantIdx = 1;

        ScTableStartPileCardEvent( monsterIdx );

        ScTableOpenPileCardEvent( monsterIdx, 5, entrantIdx = 1, 1 );
        ScTableDamageCardEvent( monsterIdx, 1, 0, 0, 0 );
        ScTableUpdateCardHpEvent( monsterIdx, monsterHP -= 1 );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += 1 );
        ScEntrantDamageEvent( entrantIdx, 1, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= 1 );

        ScTableOpenPileCardEvent( monsterIdx, BashCardID, entrantIdx = 0, 0 );
        ScEntrantDamageEvent( entrantIdx, 1, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= 1 );

        ScTableOpenPileCardEvent( monsterIdx, 5, entrantIdx = 1, 1 );
        ScTableDamageCardEvent( monsterIdx, 1, 0, 0, 0 );
        ScTableUpdateCardHpEvent( monsterIdx, monsterHP -= 1 );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += 1 );
        ScEntrantDamageEvent( entrantIdx, 1, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= 1 );

        ScTableOpenPileCardEvent( monsterIdx, 5, entrantIdx = 0, 1 );
        ScTableDamageCardEvent( monsterIdx, 1, 0, 0, 0 );
        ScTableUpdateCardHpEvent( monsterIdx, monsterHP -= 1 );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += 1 );
        ScEntrantDefeatMonsterEvent( entrantIdx, 1, 10002, 2 );
        // C# evaluates arguments left to right, so entrantIdx = 1 happens before
        // TutorialSP[entrantIdx] is read. The closing +2 therefore goes to entrant 1 (3 → 5),
        // although the defeat above names entrant 0.
        ScEntrantUpdateSherdPointEvent( entrantIdx = 1, TutorialSP[entrantIdx] += 2 );

        ScTableEndPileCardEvent( monsterIdx );

        ScGameBattleResult();

        state.NextPhase( true );
    }

    /// <summary>
    /// Removes both copies of card 10 (dist 2, dist index 1 and 2) and lowers its count. It then
    /// clears the hand with 1, 1, 5, 5 and Bash dropped, and opens turn 4 with dice 0, 0, 0, power
    /// on 10004, turn4Hand, and the card 19 queued in Turn3LongSwordPurchase.
    /// </summary>
    void Turn3Finish()
    {
        ScEntrantVanishCardEvent( 0, 2, 1, 10, 0 );
        ScEntrantVanishCardEvent( 0, 2, 2, 10, 0 );
        ScEntrantDecCardEvent( 0, 10 );

        ScEntrantClearHandEvent( 0, IntA(), IntA( 1, 1, 5, 5, BashCardID ), IntA() );
        ScGameClearEntrantsCards();
        ScGameFinishTurn();

        ScGameTurnStart( 4 );

        ScGameOpenCommonDice( turn4Dice );
        ScTableCardPowerOnEvent( 10004, 3, 0 );
        ScEntrantDrawCardEvent( turn4Hand );
        ScEntrantDrawNextBackCardsEvent( 0, IntA( 19 ) );

        state.NextPhase( true );
    }

    void Turn4Talk1()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing4_1 ) );
    }

    void Turn4Talk2()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing4_2 ) );
    }

    /// <summary>
    /// Gives entrant 0 the T card as an action at index 1, after the Turn4DropCrystal drops on
    /// supply card 1.
    /// </summary>
    void Turn4ItemGet()
    {
        ScEntrantIncCardEvent( 0, TCardID );
        ScEntrantGotActionEvent( 0, TCardID, 1 );

        state.NextPhase( true );
    }

    /// <summary>
    /// Removes four card-19 entries at card indices 0 to 3, then lowers the count once. It clears
    /// the hand with hand_ids 5 and 6, three of card 1 dropped and T gained, and opens turn 5 with
    /// dice 1, 1, 4, power on 10004, and turn5Hand.
    /// </summary>
    void Turn4Finish()
    {
        ScEntrantVanishCardEvent( 0, 2, 1, 19, 0 );
        ScEntrantVanishCardEvent( 0, 2, 1, 19, 1 );
        ScEntrantVanishCardEvent( 0, 2, 1, 19, 2 );
        ScEntrantVanishCardEvent( 0, 2, 1, 19, 3 );
        ScEntrantDecCardEvent( 0, 19 );
        ScEntrantClearHandEvent( 0, IntA(5,6), IntA( 1, 1, 1 ), IntA( TCardID ) );
        ScGameClearEntrantsCards();
        ScGameFinishTurn();

        ScGameTurnStart( 5 );

        ScGameOpenCommonDice( turn5Dice );
        ScTableCardPowerOnEvent( 10004, 3, 0 );
        ScEntrantDrawCardEvent( turn5Hand );

        state.NextPhase( true );
    }

    void Turn5Talk1()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing5_1 ) );
    }

    void Turn5Talk2()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing5_2 ) );
    }

    void Turn5Talk3()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing5_3 ) );
    }

    void Turn5Talk4()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing5_4 ) );
    }

    void Turn5Talk5()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing5_5 ) );
    }

    void Turn5Talk6()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing5_6, 5.5f) );
    }
    void Turn5Talk6_()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing5_6_ ) );
    }
    void Turn5Talk6__()
    {
        AddCommandCoroutine( TalkManage( TutorialPhraseManager.Timing.Timing5_6__ ) );
    }

    /// <summary>
    /// Resolves pile 1, where the turn-5 drops and the three entrant-1 cards from the Bash drop
    /// went. Cards open for entrants 1, 0, 1, 0, 1, 0, 0. Each one takes herodmg off monsterHp and
    /// adds the same amount to that entrant's score, and the first six also cost the opener dmg = 6
    /// HP. monsterHp passes 8, 6, 5, 4, 3, 2 and 1.
    /// </summary>
    void Turn5MonsterBattle()
    {
        int markIdx = 1;

        int monsterHp = 10;

        int dmg = 6;
        int entrantIdx = 0;
        int cardId = 0;

        ScTableStartPileCardEvent( markIdx );
        // Sends turn5Dice with IntA(4) as additional dice and IntA(0) as their types before any
        // card opens.
        ScTableUpdateDiceEvent( turn5Dice, IntA( 4 ), IntA( 0 ) );

        entrantIdx = 1;
        cardId = 6;
        int herodmg = 2;
        ScTableOpenPileCardEvent( markIdx, cardId, entrantIdx, herodmg );
        ScTableDamageCardEvent( markIdx, herodmg, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= herodmg );
        // Entrant 1's score runs 5 → 7 → 8 → 9 across its three openings, and its HP 48 → 42 → 36
        // → 30. Entrant 0's score runs 12 → 14 → 16 → 17 → 18, and it loses 18 HP over its first
        // three openings.
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += herodmg );

        ScEntrantDamageEvent( entrantIdx, dmg, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= dmg );

        entrantIdx = 0;
        cardId = BashCardID;
        herodmg = 2;
        ScTableOpenPileCardEvent( markIdx, cardId, entrantIdx, herodmg );
        ScTableDamageCardEvent( markIdx, herodmg, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= herodmg );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += herodmg );

        ScEntrantDamageEvent( entrantIdx, dmg, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= dmg );

        entrantIdx = 1;
        cardId = 5;
        herodmg = 1;
        ScTableOpenPileCardEvent( markIdx, cardId, entrantIdx, herodmg );
        ScTableDamageCardEvent( markIdx, herodmg, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= herodmg );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += herodmg );

        ScEntrantDamageEvent( entrantIdx, dmg, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= dmg );

        entrantIdx = 0;
        cardId = 6;
        herodmg = 2;
        ScTableOpenPileCardEvent( markIdx, cardId, entrantIdx, herodmg );
        ScTableDamageCardEvent( markIdx, herodmg, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= herodmg );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += herodmg );

        ScEntrantDamageEvent( entrantIdx, dmg, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= dmg );

        entrantIdx = 1;
        cardId = 5;
        herodmg = 1;
        ScTableOpenPileCardEvent( markIdx, cardId, entrantIdx, herodmg );
        ScTableDamageCardEvent( markIdx, herodmg, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= herodmg );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += herodmg );

        ScEntrantDamageEvent( entrantIdx, dmg, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= dmg );

        entrantIdx = 0;
        cardId = 5;
        herodmg = 1;
        ScTableOpenPileCardEvent( markIdx, cardId, entrantIdx, herodmg );
        ScTableDamageCardEvent( markIdx, herodmg, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= herodmg );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += herodmg );

        ScEntrantDamageEvent( entrantIdx, dmg, 0, 0, 0 );
        ScEntrantUpdateHitPointEvent( entrantIdx, TutorialHP[entrantIdx] -= dmg );

        entrantIdx = 0;
        cardId = 5;
        herodmg = 1;
        ScTableOpenPileCardEvent( markIdx, cardId, entrantIdx, herodmg );
        ScTableDamageCardEvent( markIdx, herodmg, 0, 0, 0 );
        ScTableUpdateCardHpEvent( markIdx, monsterHp -= herodmg );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += herodmg );

        entrantIdx = 0;
        // The defeat names entrant 0, a total of 5, card 10004 and index 1. TutorialSP[0] gains
        // the same 5 and reaches 23 with the totals traced above.
        ScEntrantDefeatMonsterEvent( entrantIdx, 5, 10004, 1 );
        ScEntrantUpdateSherdPointEvent( entrantIdx, TutorialSP[entrantIdx] += 5 );

        ScTableEndPileCardEvent( markIdx );

        ScGameBattleResult();

        state.NextPhase( true );
    }

    void Turn5Finish()
    {
        // The result is four nine-value groups followed by a final 0. Each group's second value
        // runs 0 to 3, and its third holds TutorialSP for entrants 0 and 1 (0 for the other two);
        // with the traced totals, these are 23 and 9.
        ScGameFinish( IntA( 0,0,TutorialSP[0],0,1,2,3,0,0,0,1,TutorialSP[1],0,1,2,3,0,0,0,2,0,0,1,2,3,0,0,0,3,0,0,1,2,3,0,0,0 ) );

        state.NextPhase( true );
    }

    void TutorialEnd()
    {
        // 着せかえ
        Unlight.Models.Player.Instance.SetState( Unlight.Models.PlayerState.AvatarRegister );
        // The player state is set to AvatarRegister before the scene switches to Register.
        MainController.Instance.SwitchState( MainController.SceneState.Register, true );
    }

    /// <summary>
    /// Shared body of every TalkN handler. It disables input, selects the phrase group for timing,
    /// optionally waits preWaitSec seconds, and plays each phrase from GetNextTutorialPhrase one at
    /// a time until it returns null. It then hides the talk window and advances. A timing with no
    /// phrases still hides the window and advances, and NextPhase comes only after the player has
    /// clicked through every line.
    /// </summary>
    System.Collections.IEnumerator TalkManage( TutorialPhraseManager.Timing timing, float preWaitSec = 0 )
    {
        AllOff();

        tutorialPhraseManager.SetTiming( timing );

        // Compares exactly with 0: the default 0 skips the wait, and any other value waits that
        // many seconds (2 in Turn1Talk1, 5.5 in Turn5Talk6).
        if(preWaitSec != 0f)
        {
            yield return new WaitForSeconds(preWaitSec);
        }

        for ( ; ; )
        {
            var talk = tutorialPhraseManager.GetNextTutorialPhrase();
            if ( talk == null ) break;

            yield return StartCoroutine( Talk( talk ) );
        }
        
        yield return StartCoroutine( TalkEnd() );
        
        state.NextPhase( true );
    }

    /// <summary>
    /// Shows one phrase. If the window is open for another character (idx differs from
    /// ShowCharaIdx), it hides and reopens for the new one; for the same character it only swaps
    /// the text; if the window is closed, it opens it. The mouse is polled only after the tween
    /// ends, and GetMouseButtonDown is true only in the press frame, so a click during the
    /// animation does not count.
    /// </summary>
    System.Collections.IEnumerator Talk( TutorialPhraseManager.TutorialPhrase talk )
    {
        AllOff();

        var idx = talk.Idx;
        var msg = talk.Msg;

        Tween t;
        if ( charaTalk.gameObject.activeSelf == true )
        {
            if ( idx != charaTalk.ShowCharaIdx )
            {
                t = charaTalk.HideTalk();
                while( t.IsPlaying() ) yield return 0;

                t = charaTalk.ShowTalk( idx, msg );
            }
            else
            {
                t = charaTalk.ChangeMessage( msg );
            }
        }
        else
        {
            t = charaTalk.ShowTalk( idx, msg );
        }
        while( t.IsPlaying() ) yield return 0;

        while( Input.GetMouseButtonDown( 0 ) == false ) yield return 0;
    }

    /// <summary>
    /// Closes the talk window and waits for the hide tween, so the next phase starts with the
    /// window gone.
    /// </summary>
    System.Collections.IEnumerator TalkEnd()
    {
        var t = charaTalk.HideTalk();
        while( t.IsPlaying() ) yield return 0;
    }
    #endregion

    #region data

    /// <summary>
    /// Starting cards for each of the four decks in ScMatchOk, eight in all.
    /// </summary>
    int[] initAllCard =
    {
        /* Crystal */ 1, 1, 1, 1, 1,
        /* Knife   */ 5, 5, 5,
    };
    /// <summary>
    /// Stored as Player.CurrentSupplyCharaIDs in TutorialReady.
    /// </summary>
    int[] initSupplyChara =
    {
        3 /* Satyr */,
        11 /* Ogoa */,
        15 /* Koa */
    };
    /// <summary>
    /// Supply cards passed to ScMatchOk in TutorialReady.
    /// </summary>
    int[] initSupply =
    {
        BashCardID,         /* Bash*/
        TCardID,         /* T*/
        HellCardID,         /* hell hound*/
    };

    /// <summary>
    /// turn1Table and turn1TableIdx are read in pairs by position: the first card goes to index 0,
    /// the second to index 2, and index 1 gets nothing. The later turn tables pair the same way.
    /// </summary>
    int[] turn1Table =
    {
        /* Supply */ 10000/* 小さなゴブリン */, 6/* Longsword*/
    };
    int[] turn1TableIdx =
    {
        /* Supply */ 0, 2
    };
    /// <summary>
    /// Each turnNDice is sent unchanged to ScGameOpenCommonDice; turn5Dice is also passed to
    /// ScTableUpdateDiceEvent in Turn5MonsterBattle.
    /// </summary>
    int[] turn1Dice =
    {
        /* common */ 4, 1, 3
    };
    /// <summary>
    /// Each turnNHand is dealt with ScEntrantDrawCardEvent. Hand positions matter because
    /// highlights start at a fixed hand index: Turn3DropBash starts at hand card 4, where turn3Hand
    /// holds BashCardID, and Turn5DropT at hand card 4, where turn5Hand holds TCardID.
    /// </summary>
    int[] turn1Hand =
    {
        /* common */ 1, 1, 1, 5, 5
    };

    int[] turn2Table =
    {
        /* Supply */ 10001/* ゴブリン */, 10002/* ゴブリンリーダー */
    };
    int[] turn2TableIdx =
    {
        /* Supply */ 0, 2
    };
    int[] turn2Dice =
    {
        /* common */ 5, 2, 5
    };
    int[] turn2Hand =
    {
        /* common */ 1, 1, 5, 5, 6
    };

    int[] turn3Table =
    {
        /* Supply */ 6/* longsword*/, 10004/* オーガ*/
    };
    int[] turn3TableIdx =
    {
        /* Supply */ 0, 1
    };
    int[] turn3Dice =
    {
        /* common */ 4, 3, 5
    };
    int[] turn3Hand =
    {
        /* common */ 1, 1, 1, 5, BashCardID
    };

    int[] turn4Dice =
    {
        /* common */ 0, 0, 0
    };
    int[] turn4Hand =
    {
        /* common */ 1, 1, 1, 5, 6
    };

    int[] turn5Dice =
    {
        /* common */ 1, 1, 4
    };
    int[] turn5Hand =
    {
        /* common */ 1, 1, 1, BashCardID, TCardID
    };

    /// <summary>
    /// Running totals per entrant, with index 0 as the player (yourNo 0; every drop uses entrant
    /// 0). Each "TutorialHP[i] -= n" or "TutorialSP[i] += n" inside a call stores the new value and
    /// passes it, so the Sc events receive totals, not changes. Altering any earlier step shifts
    /// every later value.
    /// </summary>
    int[] TutorialHP = { 50, 50 };
    int[] TutorialSP = { 0, 0 };
    #endregion

    #region helper methods

    /// <summary>
    /// Returns the params array itself; IntA() with no arguments yields an empty array, as used for
    /// empty hand and gained-card lists.
    /// </summary>
    public static int[] IntA( params int[] p )
    {
        return p;
    }

    /// <summary>
    /// Disables all gestures through InputGestureManager. Every talk calls this, and the drop and
    /// end-turn phases turn input back on with AllOn.
    /// </summary>
    public void AllOff()
    {
        InputGestureManager.Instance.AllOff();
    }
    public void AllOn()
    {
        InputGestureManager.Instance.AllOn();
    }
    #endregion
    #region CS to SC
    public void Negotiation()
    {
        // Nop
    }
    public void CsBattleStart( int roomId )
    {
        // Nop
    }
    /// <summary>
    /// Advances only when the phase is Ready; in any other phase the request is ignored.
    /// </summary>
    public void CsBattleOk()
    {
        if ( state.phase == TutorialState.Phase.Ready )
        {
            state.NextPhase( true );
        }
    }
    /// <summary>
    /// Ends the player's turn only in the five PushEndTurn phases, the same set IsEndTurnEnable
    /// accepts; elsewhere the request is dropped without a reply. In Turn3PushEndTurn, it first
    /// adds three entrant-1 cards to pile 0 and three to pile 2, before Turn3PurchaseBoth and
    /// Turn3MonsterBattle resolve those piles.
    /// </summary>
    public void CsEntrantOnCancelAction()
    {
        switch( state.phase )
        {
            case TutorialState.Phase.Turn1PushEndTurn:
            case TutorialState.Phase.Turn2PushEndTurn:
            case TutorialState.Phase.Turn3PushEndTurn:
            case TutorialState.Phase.Turn4PushEndTurn:
            case TutorialState.Phase.Turn5PushEndTurn:
                if ( state.phase == TutorialState.Phase.Turn3PushEndTurn )
                {
                    ScTableAddPileCardEvent( 0, 1 );
                    ScTableAddPileCardEvent( 0, 1 );
                    ScTableAddPileCardEvent( 0, 1 );

                    ScTableAddPileCardEvent( 2, 1 );
                    ScTableAddPileCardEvent( 2, 1 );
                    ScTableAddPileCardEvent( 2, 1 );
                }

                ScEntrantOnCancelAction( 0 );
                ScGameEndPlay();

                state.NextPhase( true );
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Accepts a drag only when the card, target kind and target index match what the current phase
    /// expects; dist_type 1 is a table figure and 2 a supply card, as in PlayTargetCardEffect. An
    /// accepted drop reports success with a point value, puts the card on pile dist_index for
    /// entrant 0, handles the highlight for the next drop, advances and returns. Every mismatch,
    /// including the right phase with a wrong card or target, leaves the switch and reaches the
    /// failure event.
    /// </summary>
    public void CsEntrantDropCardAction( int card_id, int card_index, int dist_type, int dist_index )
    {
        switch( state.phase )
        {
            case TutorialState.Phase.Turn1DropCrystal1:
            case TutorialState.Phase.Turn1DropCrystal2:
            case TutorialState.Phase.Turn1DropCrystal3:
                // Three of card 1 on table figure 2 walk through Turn1DropCrystal1 to 3, and the
                // point sent is the card's GP. The highlight is queued again after the first and
                // second drops; after the third it stays off.
                if( card_id == 1 && dist_type == 1 && dist_index == 2 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.GP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    StopTargetCardEffect();
                    if( state.phase != TutorialState.Phase.Turn1DropCrystal3 )
                    {
                        // Queued on Commands rather than called, so the new highlight starts only
                        // when Commands is invoked, while the stop above takes effect at once.
                        BattleController.Instance.Commands += () => { PlayTargetCardEffect( 0, 1, 2 ); };
                    }

                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn1DropKnife1:
            case TutorialState.Phase.Turn1DropKnife2:
                // Two of card 5 on figure 0, each reporting the card's BP; the highlight returns
                // only after the first.
                if ( card_id == 5 && dist_type == 1 && dist_index == 0 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.BP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    StopTargetCardEffect();
                    if ( state.phase != TutorialState.Phase.Turn1DropKnife2 )
                    {
                        BattleController.Instance.Commands += () => { PlayTargetCardEffect( 0, 1, 0 ); };
                    }
                    
                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn2DropCrystal1:
            case TutorialState.Phase.Turn2DropCrystal2:
                // Card 1 goes on supply card 0 here, and each drop also sends a new price for that
                // supply card.
                if ( card_id == 1 && dist_type == 2 && dist_index == 0 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.GP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    { // 値段変更
                        // The price is 38 minus the phase's enum value, so a later phase value
                        // gives a lower price. Moving these phases within TutorialState.Phase
                        // changes the prices shown.
                        ScSupplyUpdateCardPriceEvent( dist_index, 38 - (int)state.phase );
                    }
                    
                    StopTargetCardEffect();
                    if ( state.phase != TutorialState.Phase.Turn2DropCrystal2 )
                    {
                        BattleController.Instance.Commands += () => { PlayTargetCardEffect( 0, 2, 0 ); };
                    }

                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn2DropLongSword:
                // Card 6 goes on figure 0. The highlight is always queued again, still aimed at
                // figure 0 from hand card 0.
                if ( card_id == 6 && dist_type == 1 && dist_index == 0 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.BP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    StopTargetCardEffect();
                    BattleController.Instance.Commands += () => { PlayTargetCardEffect( 0, 1, 0 ); };
                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn2DropKnife1:
                if ( card_id == 5 && dist_type == 1 && dist_index == 0 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.BP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    StopTargetCardEffect();
                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn2DropKnife2:
                // The second knife must go on figure 2, and the running highlight is left as it
                // is; Turn2Talk6 stops it.
                if ( card_id == 5 && dist_type == 1 && dist_index == 2 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.BP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn3DropBash:
                // Bash on figure 2 reports a point of 0 rather than a card value, and card 10 is
                // drawn straight after it.
                if ( card_id == BashCardID && dist_type == 1 && dist_index == 2 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, 0 );
                    ScTableAddPileCardEvent( dist_index, 0 );
                    ScEntrantDrawCardEvent( IntA( 10 ) );

                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn3DropPoison:
                // Card 10 may go on any supply card, because dist_index is not checked; the drop
                // costs entrant 0 one HP.
                if ( card_id == 10 && dist_type == 2 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.BP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    ScEntrantDamageEvent( 0, 1, 0, 0, 0 );
                    ScEntrantUpdateHitPointEvent( 0, TutorialHP[0] -= 1 );

                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn3DropRump1:
            case TutorialState.Phase.Turn3DropRump2:
            case TutorialState.Phase.Turn3DropRump3:
            case TutorialState.Phase.Turn3DropRump4:
                // Accepts four drops of card 1 or card 5 onto any table figure except 1. The point
                // is BP when the card's DropType is 1 and GP otherwise. For example, crystal,
                // crystal, crystal, knife gives counts 1, 2, 3, 3, so the highlight aims at figure
                // 0, 0, then 2, and the fourth drop stops it.
                if( ( card_id == 1 || card_id == 5 ) && dist_type == 1 && dist_index != 1 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.DropType == 1 ? card.BP : card.GP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    if( card_id == 1 )
                    {
                        turn3DropedCrystalCount++;
                    }

                    if ( state.phase != TutorialState.Phase.Turn3DropRump4 )
                    {
                        if( turn3DropedCrystalCount < 3 )
                        {
                            BattleController.Instance.Commands += () => { PlayTargetCardEffect( 0, 1, 0 ); };
                        }
                        else
                        {
                            BattleController.Instance.Commands += () => { PlayTargetCardEffect( 0, 1, 2 ); };
                        }
                    }
                    else
                    {
                        StopTargetCardEffect();
                    }

                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn4DropCrystal1:
            case TutorialState.Phase.Turn4DropCrystal2:
            case TutorialState.Phase.Turn4DropCrystal3:
            case TutorialState.Phase.Turn4DropCrystal4:
                // Card 1 or card 19 on supply card 1 only. Each drop sets the price to 82 minus
                // the phase's enum value. After three crystals the highlight starts from hand card
                // 2 instead of 0, and the fourth drop stops it.
                if ( ( card_id == 1 || card_id == 19 ) && dist_type == 2 && dist_index == 1 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.GP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    {
                        ScSupplyUpdateCardPriceEvent( dist_index, 82 - (int)state.phase );
                    }

                    if ( card_id == 1 )
                    {
                        turn4DropedCrystalCount++;
                    }

                    if ( state.phase != TutorialState.Phase.Turn4DropCrystal4 )
                    {
                        if ( turn4DropedCrystalCount < 3 )
                        {
                            BattleController.Instance.Commands += () => { PlayTargetCardEffect( 0, 2, 1 ); };
                        }
                        else
                        {
                            BattleController.Instance.Commands += () => { PlayTargetCardEffect( 2, 2, 1 ); };
                        }
                    }
                    else
                    {
                        StopTargetCardEffect();
                    }

                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn5DropT:
                // T on supply card 2 reports a point of 0, costs entrant 0 one HP, and draws card
                // 6 and card 5.
                if ( card_id == TCardID && dist_type == 2 && dist_index == 2 )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, 0 );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    ScEntrantDamageEvent( 0, 1, 0, 0, 0 );
                    ScEntrantUpdateHitPointEvent( 0, TutorialHP[0] -= 1 );
                    ScEntrantDrawCardEvent( IntA( 6, 5 ) );

                    state.NextPhase( true );
                    return;
                }
                break;
            case TutorialState.Phase.Turn5DropLongSword:
            case TutorialState.Phase.Turn5DropKnife1:
            case TutorialState.Phase.Turn5DropKnife2:
            {
                const int dist_type_table = 1;
                const int dist_index_hero = 1;
                const int card_id_knife = 5;
                const int card_id_longsword = 6;
                // && binds tighter than ||, so the test reads (not the long-sword phase and card
                // 5) or (the long-sword phase and card 6). In both cases the target must be table
                // figure 1. The highlight from hand card 3 is queued again after every accepted
                // drop except in Turn5DropKnife2.
                if( ( state.phase != TutorialState.Phase.Turn5DropLongSword && card_id == card_id_knife || state.phase == TutorialState.Phase.Turn5DropLongSword && card_id == card_id_longsword ) && dist_type == dist_type_table && dist_index == dist_index_hero )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, card.BP );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    if( state.phase != TutorialState.Phase.Turn5DropKnife2 )
                    {
                        BattleController.Instance.Commands += () => { PlayTargetCardEffect( 3, 1, 1 ); };
                    }
                    else
                    {
                        StopTargetCardEffect();
                    }

                    state.NextPhase( true );
                    return;
                }
            }
                break;
            case TutorialState.Phase.Turn5DropBash:
            {
                const int dist_type_table = 1;
                const int dist_index_hero = 1;
                const int card_id_bash = BashCardID;
                // Bash on figure 1 always reports 2. It then draws card 5 and adds three entrant-1
                // cards to pile 1, which Turn5MonsterBattle opens for entrant 1.
                if( card_id == card_id_bash && dist_type == dist_type_table && dist_index == dist_index_hero )
                {
                    var card = Unlight.Models.Card.ID( card_id );
                    ScEntrantDropCardSuccessEvent( 0, card_id, card_index, dist_type, dist_index, 2/* 2ダメージを与える 2017/5/9 */ );
                    ScTableAddPileCardEvent( dist_index, 0 );

                    // ターン外ドローを行い、戦場に追加する
                    ScEntrantDrawCardEvent( IntA( 5 ) );
                    ScTableAddPileCardEvent( 1, 1 );
                    ScTableAddPileCardEvent( 1, 1 );
                    ScTableAddPileCardEvent( 1, 1 );

                    state.NextPhase( true );
                    return;
                }
            }
                break;

            default:
                break;
        }

        // 手札に無いカードのドロップ
        ScEntrantDropCardFailureEvent( 0, card_id, card_index );
    }
    /// <summary>
    /// This method and the ones down to CsLogOut accept the request and do nothing, so none of them
    /// answers the client or advances the phase.
    /// </summary>
    public void CsEntrantGetTableAction( int id, int index )
    {
    }
    public void CsEntrantBattleTableAction( int id, int index )
    {
    }
    public void CsEntrantGetSupplyAction( int id, int index )
    {
    }
    public void CsEntrantSelectTmpCard( int id, int index )
    {
    }
    public void CsEntrantClearTmpCard( int id, int index )
    {
    }
    public void CsEntrantFinishTmpSelectCard()
    {
    }
    public void CsEntrantSelectTmpDice( int id, int index )
    {
    }
    public void CsEntrantClearTmpDice( int id, int index )
    {
    }
    public void CsEntrantFinishTmpSelectDice()
    {
    }
    public void CsEntrantSelectTmpChoice( int index )
    {
    }
    public void CsEntrantClearTmpChoice( int index )
    {
    }
    public void CsEntrantFinishTmpSelectChoice()
    {
    }

    public void CsSetReady()
    {
        Debug.LogError( "CsSetReady" );
        // Sent whenever the client reports ready, in any phase; int.MaxValue leaves no practical
        // time limit.
        ScGameStartPlay( int.MaxValue ); // watiSec ないよｗ
    }
    public void CsLogOut()
    {
    }
    #endregion
    #region SC to CS

    /// <summary>
    /// Each method from here to the end forwards its arguments unchanged to the same-named method
    /// on BattleServer.Instance. The tutorial handlers above call these to deliver their scripted
    /// results.
    /// </summary>
    public void ScNegoCert( string cryptedSign, string ok )
    {
        BattleServer.Instance.ScNegoCert( cryptedSign, ok );
    }
    public void ScLoginCert( string msg, string key )
    {
        BattleServer.Instance.ScLoginCert( msg, key );
    }
    public void ScLoginFail()
    {
        BattleServer.Instance.ScLoginFail();
    }
    /// <summary>
    /// Called only from TutorialReady in this class; ScRentoryOk takes the same parameters in the
    /// same order.
    /// </summary>
    public void ScMatchOk(
        int entrantSize,
        int[] avatarIds,
        string avatarNames,
        int[] avatarHps,
        int[] avatarMaxHps,
        int[] avatarAiIndex,
        int stageId,
        int maxTurn,
        int turn,
        int tableCardMax,
        int[] tableCards,
        int tableCardNum,
        int[] tableHp,
        int[] allCard0,
        int[] allCard1,
        int[] allCard2,
        int[] allCard3,
        int graveNum,
        int yourNo,
        int[] supplyCards,
        int[] handCards,
        int handDecksNum,
        int usedNum )
    {
        BattleServer.Instance.ScMatchOk(
            entrantSize,
            avatarIds,
            avatarNames,
            avatarHps,
            avatarMaxHps,
            avatarAiIndex,
            stageId,
            maxTurn,
            turn,
            tableCardMax,
            tableCards,
            tableCardNum,
            tableHp,
            allCard0,
            allCard1,
            allCard2,
            allCard3,
            graveNum,
            yourNo,
            supplyCards,
            handCards,
            handDecksNum,
            usedNum );
    }
    public void ScGameStart()
    {
        BattleServer.Instance.ScGameStart();
    }
    public void ScGameFinish( int[] result )
    {
        BattleServer.Instance.ScGameFinish( result );
    }
    public void ScGameDrawPhase( int[] kind_set, int[] id_set )
    {
        BattleServer.Instance.ScGameDrawPhase( kind_set, id_set );
    }
    public void ScGameTurnStart( int turn )
    {
        BattleServer.Instance.ScGameTurnStart( turn );
    }
    public void ScGameOpenCommonDice( int[] dice_set )
    {
        BattleServer.Instance.ScGameOpenCommonDice( dice_set );
    }
    /// <summary>
    /// Reached from CsSetReady, which always passes int.MaxValue.
    /// </summary>
    public void ScGameStartPlay( int waitSec )
    {
        BattleServer.Instance.ScGameStartPlay( waitSec );
    }
    public void ScGameEndPlay()
    {
        BattleServer.Instance.ScGameEndPlay();
    }
    public void ScGamePurchaseResult()
    {
        BattleServer.Instance.ScGamePurchaseResult();
    }
    public void ScGameBattleResult()
    {
        BattleServer.Instance.ScGameBattleResult();
    }
    public void ScGameClearEntrantsCards()
    {
        BattleServer.Instance.ScGameClearEntrantsCards();
    }
    public void ScGameDrawEntrantsCards()
    {
        BattleServer.Instance.ScGameDrawEntrantsCards();
    }
    public void ScGameFinishTurn()
    {
        BattleServer.Instance.ScGameFinishTurn();
    }
    public void ScGameDetermineEntrantStep( string can_select_done )
    {
        BattleServer.Instance.ScGameDetermineEntrantStep( can_select_done );
    }
    /// <summary>
    /// boss_flag defaults to null, and every tutorial call leaves it out.
    /// </summary>
    public void ScTableDrawCardsEvent( int[] card_ids, int[] index_set, int[] boss_flag = null )
    {
        BattleServer.Instance.ScTableDrawCardsEvent( card_ids, index_set, boss_flag );
    }
    public void ScTableUpdateCardsIndexEvent( int[] indexSet, int[] cardIds )
    {
        BattleServer.Instance.ScTableUpdateCardsIndexEvent( indexSet, cardIds );
    }
    public void ScTableUpdateDiceEvent( int[] base_dices, int[] additional_dices, int[] additinalDicesType )
    {
        BattleServer.Instance.ScTableUpdateDiceEvent( base_dices, additional_dices, additinalDicesType );
    }
    public void ScTableChangeDiceEvent( int dice_index, int dice_num )
    {
        BattleServer.Instance.ScTableChangeDiceEvent( dice_index, dice_num );
    }
    public void ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent( int[] cardIds, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent( cardIds, mayNum, mustNum, powerId );
    }
    public void ScEntrantStartBuryFromHandAndGiveCardOtherEvent( int[] cardIds, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartBuryFromHandAndGiveCardOtherEvent( cardIds, mayNum, mustNum, powerId );
    }
    public void ScEntrantStartGetFromWasteCardsEvent( int[] cardIds, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartGetFromWasteCardsEvent( cardIds, mayNum, mustNum, powerId );
    }
    public void ScEntrantStartCopyFromHandEvent( int[] cardIds, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartCopyFromHandEvent( cardIds, mayNum, mustNum, powerId );
    }
    public void ScEntrantStartThrowFromDeckEvent( int[] cardIds, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartThrowFromDeckEvent( cardIds, mayNum, mustNum, powerId );
    }
    public void ScEntrantStartAddNextBackCardEvent( int[] cardIds, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartAddNextBackCardEvent( cardIds, mayNum, mustNum, powerId );
    }
    public void ScEntrantStartDrawAndThrowCardEvent( int[] cardIds, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartDrawAndThrowCardEvent( cardIds, mayNum, mustNum, powerId );
    }

    /// <summary>
    /// The player's drops pass entrantIndex 0; the cards added for the other entrant in
    /// CsEntrantOnCancelAction and the turn-5 Bash drop pass 1.
    /// </summary>
    public void ScTableAddPileCardEvent( int pileIndex, int entrantIndex )
    {
        BattleServer.Instance.ScTableAddPileCardEvent( pileIndex, entrantIndex );
    }
    public void ScTableStartPileCardEvent( int pileIndex )
    {
        BattleServer.Instance.ScTableStartPileCardEvent( pileIndex );
    }
    /// <summary>
    /// point carries graveInc values in turns 1 and 2, step numbers 1 to 3 in Turn3PurchaseBoth,
    /// and herodmg in turn 5.
    /// </summary>
    public void ScTableOpenPileCardEvent( int pileIndex, int cardId, int entrantIndex, int point )
    {
        BattleServer.Instance.ScTableOpenPileCardEvent( pileIndex, cardId, entrantIndex, point );
    }
    public void ScTableEndPileCardEvent( int pileIndex )
    {
        BattleServer.Instance.ScTableEndPileCardEvent( pileIndex );
    }
    public void ScTableDamageCardEvent( int targetPileIndex, int damage, int damageType, int fromType, int attackPileIndex )
    {
        BattleServer.Instance.ScTableDamageCardEvent( targetPileIndex, damage, damageType, fromType, attackPileIndex );
    }
    public void ScTableUpdateCardHpEvent( int pileIndex, int changedHp )
    {
        BattleServer.Instance.ScTableUpdateCardHpEvent( pileIndex, changedHp );
    }

    /// <summary>
    /// Receives the phase-derived prices from the Turn2DropCrystal and Turn4DropCrystal drops.
    /// </summary>
    public void ScSupplyUpdateCardPriceEvent( int pileIndex, int changedPrice )
    {
        BattleServer.Instance.ScSupplyUpdateCardPriceEvent( pileIndex, changedPrice );
    }

    public void ScEntrantBuryFromDeckEvent( int[] cardIds, int[] cardIndex )
    {
        BattleServer.Instance.ScEntrantBuryFromDeckEvent( cardIds, cardIndex );
    }

    public void ScEntrantStartAddChosenDiceEvent( int[] diceColors, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartAddChosenDiceEvent( diceColors, mayNum, mustNum, powerId );
    }
    public void ScEntrantCopyFromHandCardsEvent()
    {
        BattleServer.Instance.ScEntrantCopyFromHandCardsEvent();
    }
    public void ScEntrantGetFromWasteCardsEvent()
    {
        BattleServer.Instance.ScEntrantGetFromWasteCardsEvent();
    }
    public void ScEntrantChangeHandCardEvent()
    {
        BattleServer.Instance.ScEntrantChangeHandCardEvent();
    }
    public void ScEntrantChargeBackEvent()
    {
        BattleServer.Instance.ScEntrantChargeBackEvent();
    }
    public void ScEntrantAddNextBackCardEvent( int entrantIndex, int cardId )
    {
        BattleServer.Instance.ScEntrantAddNextBackCardEvent( entrantIndex, cardId );
    }
    public void ScEntrantHandToNextBackCardEvent( int entrantIndex, int cardId, int index )
    {
        BattleServer.Instance.ScEntrantHandToNextBackCardEvent( entrantIndex, cardId, index );
    }
    public void ScEntrantGotCardEvent( int entrantIndex, int cardId, int pileType, int pileIndex, int to )
    {
        BattleServer.Instance.ScEntrantGotCardEvent( entrantIndex, cardId, pileType, pileIndex, to );
    }
    public void ScEntrantGotCardToDeckEvent( int cardId, int index )
    {
        BattleServer.Instance.ScEntrantGotCardToDeckEvent( cardId, index );
    }
    public void ScEntrantThrowCardsFromDeckEvent( int entrantIndex, int[] cardIds )
    {
        BattleServer.Instance.ScEntrantThrowCardsFromDeckEvent( entrantIndex, cardIds );
    }
    public void ScEntrantAddHandCardsEvent( int entrantIndex, int[] cardIds )
    {
        BattleServer.Instance.ScEntrantAddHandCardsEvent( entrantIndex, cardIds );
    }
    public void ScEntrantDrawNextBackCardsEvent( int entrantIndex, int[] cardIds )
    {
        BattleServer.Instance.ScEntrantDrawNextBackCardsEvent( entrantIndex, cardIds );
    }
    public void ScEntrantDeadEvent( int entrantIndex )
    {
        BattleServer.Instance.ScEntrantDeadEvent( entrantIndex );
    }
    public void ScEntrantOnModEvent( int entrantIndex, int powerId )
    {
        BattleServer.Instance.ScEntrantOnModEvent( entrantIndex, powerId );
    }
    public void ScEntrantOffModEvent( int entrantIndex, int powerId )
    {
        BattleServer.Instance.ScEntrantOffModEvent( entrantIndex, powerId );
    }
    public void ScEntrantActiveModEvent( int entrantIndex, int powerId )
    {
        BattleServer.Instance.ScEntrantActiveModEvent( entrantIndex, powerId );
    }
    /// <summary>
    /// Paired in the tutorial with a matching Got or AddNextBack call for the same card, so count
    /// and placement change together.
    /// </summary>
    public void ScEntrantIncCardEvent( int entrantIndex, int cardId )
    {
        BattleServer.Instance.ScEntrantIncCardEvent( entrantIndex, cardId );
    }
    public void ScEntrantDecCardEvent( int entrantIndex, int cardId )
    {
        BattleServer.Instance.ScEntrantDecCardEvent( entrantIndex, cardId );
    }
    public void ScEntrantBuriedCardEvent( int entrantIndex, int cardId )
    {
        BattleServer.Instance.ScEntrantBuriedCardEvent( entrantIndex, cardId );
    }
    /// <summary>
    /// The tutorial removes one entry per call and lowers the count once afterwards with
    /// ScEntrantDecCardEvent, as in Turn3Finish and Turn4Finish.
    /// </summary>
    public void ScEntrantVanishCardEvent( int entrantIndex, int dist, int distIndex, int cardId, int cardIndex )
    {
        BattleServer.Instance.ScEntrantVanishCardEvent( entrantIndex, dist, distIndex, cardId, cardIndex );
    }
    public void ScEntrantFinalizeTmpSelect()
    {
        BattleServer.Instance.ScEntrantFinalizeTmpSelect();
    }
    public void ScEntrantSelectSupplyAction( int entrant_index, int card_id, int index )
    {
        BattleServer.Instance.ScEntrantSelectSupplyAction( entrant_index, card_id, index );
    }
    public void ScEntrantSelectTableAction( int entrant_index, int card_kind, int card_id, int index )
    {
        BattleServer.Instance.ScEntrantSelectTableAction( entrant_index, card_kind, card_id, index );
    }
    public void ScEntrantOnCancelAction( int entrant_index )
    {
        BattleServer.Instance.ScEntrantOnCancelAction( entrant_index );
    }
    /// <summary>
    /// The tutorial passes hand, dropped and gained card IDs that mirror the turn's scripted hand
    /// and purchases, using IntA() for an empty list.
    /// </summary>
    public void ScEntrantClearHandEvent( int entrant_index, int[] hand_ids, int[] dropped_ids, int[] got_ids )
    {
        BattleServer.Instance.ScEntrantClearHandEvent( entrant_index, hand_ids, dropped_ids, got_ids );
    }
    public void ScEntrantThrowCardsFromHandEvent( int entrant_index, int[] card_ids, int[] index_set )
    {
        BattleServer.Instance.ScEntrantThrowCardsFromHandEvent( entrant_index, card_ids, index_set );
    }
    public void ScEntrantFinishPhaseEvent( int entrant_index )
    {
        BattleServer.Instance.ScEntrantFinishPhaseEvent( entrant_index );
    }
    public void ScEntrantCardPowerOnEvent( int entrantIndex, int cardId, int args, int uid )
    {
        BattleServer.Instance.ScEntrantCardPowerOnEvent( entrantIndex, cardId, args, uid );
    }
    public void ScEntrantCardPowerOffEvent( int entrantIndex, int cardId, int args )
    {
        BattleServer.Instance.ScEntrantCardPowerOffEvent( entrantIndex, cardId, args );
    }
    public void ScTableCardPowerOnEvent( int cardId, int args, int uid )
    {
        BattleServer.Instance.ScTableCardPowerOnEvent( cardId, args, uid );
    }
    public void ScEntrantDrawCardEvent( int[] card_ids )
    {
        BattleServer.Instance.ScEntrantDrawCardEvent( card_ids );
    }
    public void ScEntrantDrawSupplyCardEvent( int[] card_ids, int[] index_set, int[] price_set )
    {
        BattleServer.Instance.ScEntrantDrawSupplyCardEvent( card_ids, index_set, price_set );
    }
    public void ScEntrantGetCardEvent( int entrant_index, int dice_pow, int kind, int card_id )
    {
        BattleServer.Instance.ScEntrantGetCardEvent( entrant_index, dice_pow, kind, card_id );
    }
    /// <summary>
    /// Called once per defeated monster in the tutorial, with totalSharedPoint 1 in turns 1 to 3
    /// and 5 in turn 5.
    /// </summary>
    public void ScEntrantDefeatMonsterEvent( int entrantIndex, int totalSharedPoint, int cardId, int index )
    {
        BattleServer.Instance.ScEntrantDefeatMonsterEvent( entrantIndex, totalSharedPoint, cardId, index );
    }
    public void ScEntrantFailedDefeatMonsterEvent( int entrantIndex, int cardId, int index )
    {
        BattleServer.Instance.ScEntrantFailedDefeatMonsterEvent( entrantIndex, cardId, index );
    }
    public void ScEntrantGotArtifactEvent( int entrantIndex, int cardId, int index )
    {
        BattleServer.Instance.ScEntrantGotArtifactEvent( entrantIndex, cardId, index );
    }
    public void ScEntrantFailedGotArtifactEvent( int entrantIndex, int cardId, int index )
    {
        BattleServer.Instance.ScEntrantFailedGotArtifactEvent( entrantIndex, cardId, index );
    }
    public void ScEntrantGotActionEvent( int entrantIndex, int cardId, int index )
    {
        BattleServer.Instance.ScEntrantGotActionEvent( entrantIndex, cardId, index );
    }
    public void ScEntrantFailedGotActionEvent( int entrantIndex, int cardId, int index )
    {
        BattleServer.Instance.ScEntrantFailedGotActionEvent( entrantIndex, cardId, index );
    }
    public void ScEntrantUpdateHandEnablementEvent( int[] card_ids )
    {
        BattleServer.Instance.ScEntrantUpdateHandEnablementEvent( card_ids );
    }
    public void ScUpdateGem( int point )
    {
        BattleServer.Instance.ScUpdateGem( point );
    }

    public void ScEntrantUpdateAttackPointEvent( int entrant_index, int point )
    {
        BattleServer.Instance.ScEntrantUpdateAttackPointEvent( entrant_index, point );
    }
    public void ScEntrantUpdateActionPointEvent( int entrant_index, int point )
    {
        BattleServer.Instance.ScEntrantUpdateActionPointEvent( entrant_index, point );
    }
    /// <summary>
    /// Receives TutorialSP totals, never increments.
    /// </summary>
    public void ScEntrantUpdateSherdPointEvent( int entrant_index, int point )
    {
        BattleServer.Instance.ScEntrantUpdateSherdPointEvent( entrant_index, point );
    }
    /// <summary>
    /// Receives TutorialHP totals; the damage amount itself goes through ScEntrantDamageEvent just
    /// before.
    /// </summary>
    public void ScEntrantUpdateHitPointEvent( int entrant_index, int hp )
    {
        BattleServer.Instance.ScEntrantUpdateHitPointEvent( entrant_index, hp );
    }
    public void ScEntrantDamageEvent( int entrantIndex, int damageNum, int damageType, int damageFrom, int fromIndex )
    {
        BattleServer.Instance.ScEntrantDamageEvent( entrantIndex, damageNum, damageType, damageFrom, fromIndex );
    }
    /// <summary>
    /// tmpPoint is the card's GP or BP for most drops, 0 for Bash in turn 3 and for T, and a fixed
    /// 2 for Bash in turn 5.
    /// </summary>
    public void ScEntrantDropCardSuccessEvent( int entrantIndex, int cardId, int index, int distType, int distIndex, int tmpPoint )
    {
        BattleServer.Instance.ScEntrantDropCardSuccessEvent( entrantIndex, cardId, index, distType, distIndex, tmpPoint );
    }
    public void ScEntrantDropCardFailureEvent( int entrant_index, int card_id, int index )
    {
        BattleServer.Instance.ScEntrantDropCardFailureEvent( entrant_index, card_id, index );
    }
    public void ScEntrantStartOtherSelectWaitingEvent()
    {
        BattleServer.Instance.ScEntrantStartOtherSelectWaitingEvent();
    }
    public void ScEntrantFinishOtherSelectWaitingEvent()
    {
        BattleServer.Instance.ScEntrantFinishOtherSelectWaitingEvent();
    }
    public void ScEntrantBuryFromHandCardsEvent( int entrant_index, int[] card_ids, int[] index_set )
    {
        BattleServer.Instance.ScEntrantBuryFromHandCardsEvent( entrant_index, card_ids, index_set );
    }
    public void ScEntrantStartTmpSelectFromHandEvent( int[] card_id, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartTmpSelectFromHandEvent( card_id, mayNum, mustNum, powerId );
    }
    public void ScEntrantUpdateCanGetTableEvent( int[] card_id )
    {
        BattleServer.Instance.ScEntrantUpdateCanGetTableEvent( card_id );
    }
    public void ScEntrantUpdateCanGetSupplyEvent( int[] card_id )
    {
        BattleServer.Instance.ScEntrantUpdateCanGetSupplyEvent( card_id );
    }
    public void ScEntrantStartBuryFromHandEvent( int[] card_id, int mayNum, int mustNum, int powerId )
    {
        BattleServer.Instance.ScEntrantStartBuryFromHandEvent( card_id, mayNum, mustNum, powerId );
    }
    public void ScEntrantSelectTmpCardSuccessEvent( int card_id, int index )
    {
        BattleServer.Instance.ScEntrantSelectTmpCardSuccessEvent( card_id, index );
    }
    public void ScEntrantSelectTmpCardFailureEvent( int card_id, int index )
    {
        BattleServer.Instance.ScEntrantSelectTmpCardFailureEvent( card_id, index );
    }
    public void ScEntrantClearTmpCardSuccessEvent( int card_id, int index )
    {
        BattleServer.Instance.ScEntrantClearTmpCardSuccessEvent( card_id, index );
    }
    public void ScEntrantClearTmpCardFailureEvent( int card_id, int index )
    {
        BattleServer.Instance.ScEntrantClearTmpCardFailureEvent( card_id, index );
    }
    public void ScEntrantSelectTmpChoiceSuccessEvent( int index )
    {
        BattleServer.Instance.ScEntrantSelectTmpChoiceSuccessEvent( index );
    }
    public void ScEntrantSelectTmpChoiceFailureEvent( int index )
    {
        BattleServer.Instance.ScEntrantSelectTmpChoiceFailureEvent( index );
    }
    public void ScEntrantClearTmpChoiceSuccessEvent( int index )
    {
        BattleServer.Instance.ScEntrantClearTmpChoiceSuccessEvent( index );
    }
    public void ScEntrantClearTmpChoiceFailureEvent( int index )
    {
        BattleServer.Instance.ScEntrantClearTmpChoiceFailureEvent( index );
    }
    public void ScEntrantFinishTmpAction( int entrant_index )
    {
        BattleServer.Instance.ScEntrantFinishTmpAction( entrant_index );
    }
    public void ScEntrantStartSelectDiceEvent( int[] dice_ids, int mayNum, int mustNum )
    {
        BattleServer.Instance.ScEntrantStartSelectDiceEvent( dice_ids, mayNum, mustNum );
    }
    public void ScEntrantSelectTmpDiceSuccessEvent( int dice_id, int index )
    {
        BattleServer.Instance.ScEntrantSelectTmpDiceSuccessEvent( dice_id, index );
    }
    public void ScEntrantSelectTmpDiceFailureEvent( int dice_id, int index )
    {
        BattleServer.Instance.ScEntrantSelectTmpDiceFailureEvent( dice_id, index );
    }
    public void ScEntrantClearTmpDiceSuccessEvent( int dice_id, int index )
    {
        BattleServer.Instance.ScEntrantClearTmpDiceSuccessEvent( dice_id, index );
    }
    public void ScEntrantClearTmpDiceFailureEvent( int dice_id, int index )
    {
        BattleServer.Instance.ScEntrantClearTmpDiceFailureEvent( dice_id, index );
    }
    /// <summary>
    /// Sent from a lambda in the Ready phase; the Off event below is sent the same way in
    /// Turn1DropCrystal1.
    /// </summary>
    public void ScEntrantUntouchableOnEvent()
    {
        BattleServer.Instance.ScEntrantUntouchableOnEvent();
    }
    public void ScEntrantUntouchableOffEvent()
    {
        BattleServer.Instance.ScEntrantUntouchableOffEvent();
    }
    public void ScMatchStartFailed( int matchId )
    {
        BattleServer.Instance.ScMatchStartFailed( matchId );
    }
    public void ScToAi( int entrantIndex )
    {
        BattleServer.Instance.ScToAi( entrantIndex );
    }
    public void ScToPlayer( int entrantIndex )
    {
        BattleServer.Instance.ScToPlayer( entrantIndex );
    }
    public void ScRentoryOk(
        int entrantSize,
        int[] avatarIds,
        string avatarNames,
        int[] avatarHps,
        int[] avatarMaxHps,
        int[] avatarAiIndex,
        int stageId,
        int maxTurn,
        int turn,
        int tableCardMax,
        int[] tableCards,
        int tableCardNum,
        int[] tableHp,
        int[] allCard0,
        int[] allCard1,
        int[] allCard2,
        int[] allCard3,
        int graveNum,
        int yourNo,
        int[] supplyCards,
        int[] handCards,
        int handDecksNum,
        int usedNum )
    {
        BattleServer.Instance.ScRentoryOk(
            entrantSize,
            avatarIds,
            avatarNames,
            avatarHps,
            avatarMaxHps,
            avatarAiIndex,
            stageId,
            maxTurn,
            turn,
            tableCardMax,
            tableCards,
            tableCardNum,
            tableHp,
            allCard0,
            allCard1,
            allCard2,
            allCard3,
            graveNum,
            yourNo,
            supplyCards,
            handCards,
            handDecksNum,
            usedNum );
    }
    public void ScWasteDecCardEvent( int cardId )
    {
        BattleServer.Instance.ScWasteDecCardEvent( cardId );
    }
    public void ScKeepAlive()
    {
        BattleServer.Instance.ScKeepAlive();
    }
    #endregion
}
