using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Unlight.Models;

/// <summary>
/// The battle scene's controller. It logs in to the battle through BattleServerSwitcher (the
/// battle server online, TutorialServer in the tutorial), answers CsBattleOk once the game is
/// dealt, replays the server's events queued on Commands once a frame in arrival order, and sends
/// the player's picks.
/// </summary>
public class BattleController : MonoBehaviour
{
    private static BattleController instance;

    [SerializeField]
    private Camera uiEffectCamera;
    [SerializeField]
    private EntrantManager entrantManager;
    [SerializeField]
    private CardSelector cardSelector;
    [SerializeField]
    private DiceCountInfo diceCountInfo;
    [SerializeField]
    private Transform tutorialCardEffect;
    [SerializeField]
    private Transform tutorialMarkEffect;

    /// <summary>
    /// The server's events in arrival order; held while paused.
    /// </summary>
    public Action Commands;

    /// <summary>
    /// Run even while paused: the answers within a selection the pause waits on.
    /// </summary>
    public Action PauseCommands;

    /// <summary>
    /// What Commands held when the pause began; it still runs.
    /// </summary>
    private Action commandsBeforePause;
    private bool paused;
    private bool aborted;
    private Tween cardEffectTween;

    public static BattleController Instance
    {
        get { return instance; }
    }

    public Camera UIEffectCamera
    {
        get { return uiEffectCamera; }
    }

    public bool IsCardSelectorOpened { get; set; }

    void Awake()
    {
        instance = this;
        Game.Instance = new Game();
        Game.Instance.Dealt += OnDealt;
    }

    /// <summary>
    /// In the tutorial the first read of BattleServerSwitcher.Instance starts TutorialServer's
    /// script, which needs no login.
    /// </summary>
    IEnumerator Start()
    {
        IBattleServer server = BattleServerSwitcher.Instance;
        if (!Player.Instance.IsTutorial)
        {
            BattleServer.Instance.Connect();
            while (!BattleServer.Instance.Connected) yield return null;
            server.Negotiation();
            while (!server.IsLogin) yield return null;
        }
        server.CsBattleStart(Player.Instance.MatchRoomID);
    }

    /// <summary>
    /// Commands queued before a pause run first, then PauseCommands, then (unpaused) Commands.
    /// What a command queues runs on the next frame.
    /// </summary>
    void Update()
    {
        Run(ref commandsBeforePause);
        Run(ref PauseCommands);
        if (!paused)
        {
            Run(ref Commands);
        }
    }

    void Run(ref Action queue)
    {
        Action commands = queue;
        queue = null;
        if (commands == null) return;
        foreach (Action command in commands.GetInvocationList())
        {
            if (aborted) return;
            command();
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Holds the Commands queued from now on; those already queued still run.
    /// </summary>
    public void SetPause(bool pause)
    {
        if (pause && !paused)
        {
            commandsBeforePause += Commands;
            Commands = null;
        }
        paused = pause;
    }

    /// <summary>
    /// f runs on the next frame, paused or not.
    /// </summary>
    public void AddFunc(Action f)
    {
        PauseCommands += f;
    }

    /// <summary>
    /// Stops the battle: nothing queued or queued later runs.
    /// </summary>
    public void Abort()
    {
        aborted = true;
        Commands = null;
        PauseCommands = null;
        commandsBeforePause = null;
        StopAllCoroutines();
    }

    /// <summary>
    /// The game is over. Online the player leaves the battle server for the lobby; the tutorial
    /// goes on talking and leaves by its own End.
    /// </summary>
    public void BeginResult(int[] result)
    {
        Debugger.Log("BeginResult", string.Join(", ", result));
        if (!Player.Instance.IsTutorial)
        {
            BattleServerSwitcher.Instance.CsLogOut();
            MainController.Instance.SwitchState(MainController.SceneState.Lobby);
        }
    }

    public void GoToMatch()
    {
        MainController.Instance.SwitchState(MainController.SceneState.Match);
    }

    public void PlayerToAI(int entrantIndex)
    {
        entrantManager.Entrant.SetAI(entrantIndex, true);
    }

    public void AIToPlayer(int entrantIndex)
    {
        entrantManager.Entrant.SetAI(entrantIndex, false);
    }

    /// <summary>
    /// The picks in the player's selection panel reach the server it is playing against; the
    /// answers come back to the panel.
    /// </summary>
    void OnDealt(object sender, EventArgs e)
    {
        GameEntrant player = Game.Instance.PlayerEntrant();
        player.TmpCardSelectStarted += (s, a) => cardSelector.StartSelectCard(a.IDSet, a.MayNum, a.MustNum, a.PowerID);
        player.ChosenDiceSelectStarted += (s, a) => cardSelector.StartSelectDice(a.IDSet, a.MayNum, a.MustNum, a.PowerID);
        player.TmpSelected += (s, a) => { if (IsCardSelectorOpened) cardSelector.SelectTmpCardSuccess(a.ID, a.Index); };
        player.TmpSelectFailed += (s, a) => { if (IsCardSelectorOpened) cardSelector.SelectTmpCardFailure(a.ID, a.Index); };
        player.TmpCleared += (s, a) => { if (IsCardSelectorOpened) cardSelector.ClearTmpCardSuccess(a.ID, a.Index); };
        player.TmpClearFailed += (s, a) => { if (IsCardSelectorOpened) cardSelector.ClearTmpCardFailure(a.ID, a.Index); };
        player.TmpActionFinished += (s, a) => { if (IsCardSelectorOpened) cardSelector.FinishTmpAction(); };
        Game.Instance.Table.DiceOpened += (s, a) => diceCountInfo.UpdateDiceCount();
        Game.Instance.Table.DiceChanged += (s, a) => diceCountInfo.UpdateDiceCount();
        BattleServerSwitcher.Instance.CsBattleOk();
    }

    #region selection
    public void SelectTmpCard(int cardID, int idx)
    {
        BattleServerSwitcher.Instance.CsEntrantSelectTmpCard(cardID, idx);
    }

    public void ClearTmpCard(int cardID, int idx)
    {
        BattleServerSwitcher.Instance.CsEntrantClearTmpCard(cardID, idx);
    }

    public void FinishTmpSelectCard()
    {
        BattleServerSwitcher.Instance.CsEntrantFinishTmpSelectCard();
    }

    public void SelectSelectChoice(int idOrColor)
    {
        BattleServerSwitcher.Instance.CsEntrantSelectTmpChoice(idOrColor);
    }

    public void ClearSelectChoice(int idOrColor)
    {
        BattleServerSwitcher.Instance.CsEntrantClearTmpChoice(idOrColor);
    }

    public void FinishTmpSelectChoice()
    {
        BattleServerSwitcher.Instance.CsEntrantFinishTmpSelectChoice();
    }
    #endregion

    #region tutorial
    /// <summary>
    /// An arrow that flies from the card to where it should be dropped.
    /// </summary>
    public void PlayTutorialCardEffect(Vector3 fromPos, Quaternion fromRot, Vector3 toPos, Quaternion toRot)
    {
        StopTutorialCardEffect();
        tutorialCardEffect.gameObject.SetActive(true);
        tutorialCardEffect.position = fromPos;
        tutorialCardEffect.rotation = fromRot;
        cardEffectTween = tutorialCardEffect.DOMove(toPos, 1f);
    }

    public void StopTutorialCardEffect()
    {
        if (cardEffectTween != null)
        {
            cardEffectTween.Kill();
            cardEffectTween = null;
        }
        tutorialCardEffect.gameObject.SetActive(false);
    }

    public void PlayTutorialMarkEffect(Vector3 pos)
    {
        tutorialMarkEffect.position = pos;
        tutorialMarkEffect.gameObject.SetActive(true);
    }

    public void StopTutorialMarkEffect()
    {
        tutorialMarkEffect.gameObject.SetActive(false);
    }
    #endregion
}
