using UnityEngine;
using System.Collections;
using Unlight.Models;

/// <summary>
/// 対戦待ち受け画面。
/// Logs in to the match server on entry and goes to the battle once a match is made.
/// </summary>
public class MatchController : BaseController
{
    private static MatchController instance;

    /// <summary>
    /// Shown while matching.
    /// </summary>
    [SerializeField]
    private GameObject waiting;

    private bool hasStageInfo;
    private int rankMatchStageId;
    private int casualMatchStageId;
    private int eventMatchStageId;

    public static MatchController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    new void Start()
    {
        base.Start();
        waiting.SetActive(false);
        if (!MatchServer.Instance.Connected)
        {
            StartCoroutine(LoginMatchServer());
        }
    }

    /// <summary>
    /// The address comes from the lobby (ScMatchServerInfo).
    /// </summary>
    IEnumerator LoginMatchServer()
    {
        MatchServer.Instance.Connect();
        while (!MatchServer.Instance.Connected)
        {
            yield return 0;
        }
        MatchServer.Instance.EnableCloseAction();
        MatchServer.Instance.Negotiation();
    }

    public bool HasStageInfo()
    {
        return hasStageInfo;
    }

    public void SetStageInfo(int rankMatchStageId, int casualMatchStageId, int eventMatchStageId)
    {
        this.rankMatchStageId = rankMatchStageId;
        this.casualMatchStageId = casualMatchStageId;
        this.eventMatchStageId = eventMatchStageId;
        hasStageInfo = true;
    }

    /// <summary>
    /// The match is made: the room is kept for the battle scene, which logs in to the battle
    /// server (its address came with the match) and starts the battle in that room.
    /// </summary>
    public void ScMatchOk(int matchRoomId)
    {
        Player.Instance.MatchRoomID = matchRoomId;
        MainController.Instance.SwitchState(MainController.SceneState.Battle);
    }

    /// <summary>
    /// Matching failed (error 21), after its alert: matching can start again.
    /// </summary>
    public void CloseWaitingHandler()
    {
        waiting.SetActive(false);
    }
}
