using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unlight.Models;
using Xunit;

/// <summary>
/// Matching: MatchServer and MatchController against the match stand-in.
/// </summary>
public class MatchTests : System.IDisposable
{
    public void Dispose()
    {
        CloseServers();
    }

    internal static void CloseServers()
    {
        AuthServer.Instance.Close();
        LobbyServer.Instance.Close();
        DataServer.Instance.Close();
        MatchServer.Instance.Close();
        BattleServer.Instance.Close();
    }

    /// <summary>
    /// The program up to the title: logged in (auth, lobby, data), the lobby having handed out
    /// the match and battle servers.
    /// </summary>
    internal static void BootToTitle()
    {
        TestHost.FreshEngine();
        Boot.Create("http://127.0.0.1:" + TestHost.Servers.HttpPort + "/");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded
            && MatchServer.Instance.Address != null && BattleServer.Instance.Address != null));
    }

    static void EnterMatch()
    {
        MainController.Instance.SwitchState(MainController.SceneState.Match);
        Assert.True(EngineHost.RunUntil(() => MatchServer.Instance.IsLogin && MatchController.Instance.HasStageInfo()));
    }

    [Fact]
    public void MatchStartReachesMatchControllerAndLogsInToTheBattle()
    {
        BootToTitle();
        EnterMatch();

        MatchServer.Instance.CsMatchStart(1, 0);
        Assert.True(EngineHost.RunUntil(() => BattleServer.Instance.IsLogin));
        var room = TestHost.Servers.Get<MatchService>().Rooms[Player.Instance.MatchRoomID];
        Assert.Equal(Player.Instance.UID, room.Uid);
        Assert.Equal(TestHost.Servers.BattlePort, BattleServer.Instance.Port);

        // on to the battle scene, where the room is dealt and played (the battle then waits for moves)
        Assert.True(EngineHost.RunUntil(() => BattleController.Instance != null));
        bool playing = false;
        Game.Instance.PlayPhaseStarted += (s, a) => playing = true;
        Assert.True(EngineHost.RunUntil(() => playing));
        Assert.True(room.Dealt);
    }

    [Fact]
    public void AMatchStartBeforeThePreviousMatchEndedClosesTheWaiting()
    {
        BootToTitle();
        var rooms = TestHost.Servers.Get<MatchService>();
        rooms.Open(Player.Instance.UID, 1, 0);
        EnterMatch();
        var waiting = (GameObject)typeof(MatchController).GetField("waiting", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(MatchController.Instance);
        waiting.SetActive(true);

        MatchServer.Instance.CsMatchStart(1, 0);
        Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeSelf));
        Assert.Equal(ErrorMessages.Get(21), Alerter.Instance.Message.text);
        Alerter.Instance.OkButton.onClick.Invoke();
        Assert.False(waiting.activeSelf);
        // not matched: no room and no battle
        Assert.Equal(0, Player.Instance.MatchRoomID);
        lock (TestHost.Servers.Lock)
        {
            Assert.Single(rooms.Rooms.Values, r => r.Uid == Player.Instance.UID);
        }
    }
}
