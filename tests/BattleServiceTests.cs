using GameServer;
using UnityEngine;
using Unlight.Models;
using Xunit;

/// <summary>
/// The battle through BattleServer and the battle stand-in: the deal, the
/// answers to moves, the finish.
/// </summary>
public class BattleServiceTests : System.IDisposable
{
    public void Dispose()
    {
        MatchTests.CloseServers();
    }

    [Fact]
    public void ABattleIsDealtItsDropsAnsweredAndItsFinishReachesTheResult()
    {
        MatchTests.BootToTitle();
        Player.Instance.MatchRoomID = TestHost.Servers.Get<MatchService>().Open(Player.Instance.UID, 1, 0).Id;
        MainController.Instance.SwitchState(MainController.SceneState.Battle);
        Assert.True(EngineHost.RunUntil(() => BattleController.Instance != null));
        int plays = 0;
        Game.Instance.PlayPhaseStarted += (s, a) => plays++;

        // dealt, answered with the first turn: five crystals of the starting deck in hand
        Assert.True(EngineHost.RunUntil(() => plays == 1));
        GameEntrant player = Game.Instance.PlayerEntrant();
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, player.Hand);
        Assert.Equal(10000, Game.Instance.Table.Cards[0]);
        int failures = 0;
        player.DropCardFailed += (s, a) => failures++;

        // a held card goes onto the slot's pile; a knife, not held, comes back
        BattleServerSwitcher.Instance.CsEntrantDropCardAction(1, 0, 1, 0);
        BattleServerSwitcher.Instance.CsEntrantDropCardAction(5, 0, 1, 0);
        Assert.True(EngineHost.RunUntil(() => failures == 1));
        Assert.Equal(4, player.Hand.Length);
        Assert.Equal(new[] { 0 }, Game.Instance.Table.Pile(0));

        // turn 2 draws the three knives: their 3 BP beat the 3 hp goblin, worth its price in shards
        BattleServerSwitcher.Instance.CsEntrantOnCancelAction();
        Assert.True(EngineHost.RunUntil(() => plays == 2));
        Assert.Equal(new[] { 5, 5, 5, 1, 1 }, player.Hand);
        for (int i = 0; i < 3; i++)
        {
            BattleServerSwitcher.Instance.CsEntrantDropCardAction(5, 0, 1, 0);
        }
        BattleServerSwitcher.Instance.CsEntrantOnCancelAction();
        Assert.True(EngineHost.RunUntil(() => plays == 3));
        Assert.Equal(3, player.SherdPoint);

        // the casual stage's ten turns end the game
        while (plays < 10)
        {
            int turn = plays;
            BattleServerSwitcher.Instance.CsEntrantOnCancelAction();
            Assert.True(EngineHost.RunUntil(() => plays == turn + 1));
        }
        BattleServerSwitcher.Instance.CsEntrantOnCancelAction();
        Assert.True(EngineHost.RunUntil(() => !BattleServer.Instance.IsLogin));
        lock (EngineHost.Logs)
        {
            Assert.Contains(EngineHost.Logs, l => l.StartsWith("BeginResult,0, 0, 3, 0, 1, 2, 3"));
        }
    }
}
