using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unlight.Models;
using Xunit;
using Phase = TutorialState.Phase;

/// <summary>
/// The battle board's rules and the tutorial, through the example's Boot
/// and SceneTable.
/// </summary>
public class BattleTests
{
    static string Url
    {
        get { return "http://127.0.0.1:" + TestHost.Servers.HttpPort + "/"; }
    }

    /// <summary>
    /// Boots a new player to the title: logged in, master data loaded, an avatar to register.
    /// </summary>
    static void BootToTitle()
    {
        TestHost.FreshEngine();
        Boot.Create(Url);
        Assert.True(EngineHost.RunUntil(() => MainController.Instance.State == MainController.SceneState.Title
            && SceneManager.GetSceneByName("Title").isLoaded && Player.Instance.GetState() == PlayerState.AvatarRegister));
    }

    static void Frames(int count = 3)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Step(0.1f);
        }
    }

    [Fact]
    public void PauseHoldsCommandsQueuedAfterItButNotPauseCommands()
    {
        TestHost.FreshEngine();
        var controller = new GameObject("BattleController").AddComponent<BattleController>();
        var order = new List<string>();
        // a selection's start is queued, then the pause comes with it
        controller.Commands += () => order.Add("start");
        controller.SetPause(true);
        controller.Commands += () => order.Add("held");
        controller.PauseCommands += () => order.Add("answer");
        Frames();
        Assert.Equal(new[] { "start", "answer" }, order);

        // the finish is queued before the pause lifts, so it runs before what was held
        controller.PauseCommands += () => order.Add("finish");
        controller.SetPause(false);
        Frames();
        Assert.Equal(new[] { "start", "answer", "finish", "held" }, order);
    }

    [Fact]
    public void TwoDiceOpeningsWithoutAMoveLogOutWithAnAlert()
    {
        BootToTitle();
        // the screen connects to a listener that never answers, so only the events below reach it
        var quiet = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        quiet.Start();
        var server = BattleServer.Instance;
        Assert.True(EngineHost.RunUntil(() => server.Port == TestHost.Servers.BattlePort));
        server.Port = ((System.Net.IPEndPoint)quiet.LocalEndpoint).Port;
        SceneManager.LoadScene("Battle", LoadSceneMode.Additive);
        server.ScLoginCert("ok", "key");
        server.ScMatchOk(2, new[] { 1, 2 }, "a, b", new[] { 10, 10 }, new[] { 10, 10 }, new[] { -1, -1 }, 1, 5, 0, 3,
            new int[0], 12, new int[0], new[] { 1, 1, 5 }, new[] { 1, 1, 5 }, new int[0], new int[0], 0, 0,
            new[] { 1000 }, new[] { 1, 1, 5 }, 8, 0);
        Frames();
        Assert.True(Game.Instance.Going);

        // a drop between two openings is a move
        server.ScGameOpenCommonDice(new[] { 1, 2, 3 });
        Frames();
        server.CsEntrantDropCardAction(1, 0, 1, 0);
        server.ScGameOpenCommonDice(new[] { 1, 2, 3 });
        Frames();
        server.ScEntrantClearHandEvent(0, new int[0], new[] { 1, 1, 5 }, new int[0]);
        Frames();
        Assert.True(server.IsLogin);
        Assert.False(Alerter.Instance.Panel.activeSelf);

        // the second opening since that move, then the hand is cleared
        server.ScGameOpenCommonDice(new[] { 1, 2, 3 });
        Frames();
        server.ScEntrantClearHandEvent(0, new int[0], new int[0], new int[0]);
        Frames();
        Assert.False(server.IsLogin);
        Assert.True(Alerter.Instance.Panel.activeSelf);
        Assert.Equal("操作がなかったため切断しました", Alerter.Instance.Message.text);

        // the battle is aborted: later events are not replayed
        server.ScEntrantUpdateHitPointEvent(0, 3);
        Frames();
        Assert.Equal(10, Game.Instance.PlayerEntrant().HP);
        quiet.Stop();
    }

    static Phase TutorialPhase
    {
        get { return TutorialServer.Instance.state.phase; }
    }

    static void StartTutorial()
    {
        BootToTitle();
        Player.Instance.SetState(PlayerState.Tutorial);
        SceneManager.LoadScene("Battle", LoadSceneMode.Additive);
        Frames(1);
    }

    /// <summary>
    /// Taps on every other frame (talks and info panels wait for one) until done.
    /// </summary>
    static void TapUntil(Func<bool> done)
    {
        for (int i = 0; i < 20000 && !done(); i++)
        {
            if (i % 2 == 0)
            {
                Input.ClickMouse();
            }
            EngineHost.Step(0.1f);
        }
        Assert.True(done(), "stuck at " + TutorialPhase);
    }

    static void ChooseDeck(string button)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        Assert.True(Alerter.Instance.Panel.activeSelf);
        Alerter.Instance.YesButton.onClick.Invoke();
    }

    /// <summary>
    /// Drops the first card cardId of the player's hand, as the board would.
    /// </summary>
    static void Drop(int cardId, int distType, int distIndex)
    {
        Frames();
        int index = Array.IndexOf(Game.Instance.PlayerEntrant().Hand, cardId);
        BattleServerSwitcher.Instance.CsEntrantDropCardAction(cardId, index, distType, distIndex);
        Frames();
    }

    [Fact]
    public void SkipGoesFromTheFirstPanelToTheDeckChoice()
    {
        StartTutorial();
        var phases = new List<Phase>();
        GameObject.Find("skipbtn").GetComponent<Button>().onClick.Invoke();
        TapUntil(() => { phases.Add(TutorialPhase); return TutorialPhase == Phase.WaitDeckSelect; });
        Assert.Contains(Phase.HideInfo1, phases);
        Assert.DoesNotContain(Phase.ShowInfo2, phases);

        // No keeps the choice open
        GameObject.Find("Deck3").GetComponent<Button>().onClick.Invoke();
        Alerter.Instance.NoButton.onClick.Invoke();
        Frames();
        Assert.Equal(Phase.WaitDeckSelect, TutorialPhase);
        ChooseDeck("Deck3");
        TapUntil(() => TutorialPhase == Phase.Turn1DropCrystal1);
        Assert.Equal(2, Player.Instance.StarterDeck);
    }

    [Fact]
    public void AWrongDropIsSentBack()
    {
        StartTutorial();
        GameObject.Find("skipbtn").GetComponent<Button>().onClick.Invoke();
        TapUntil(() => TutorialPhase == Phase.WaitDeckSelect);
        ChooseDeck("Deck1");
        TapUntil(() => TutorialPhase == Phase.Turn1DropCrystal1);
        Frames();
        int[] hand = Game.Instance.PlayerEntrant().Hand;
        Assert.Equal(new[] { 1, 1, 1, 5, 5 }, hand);

        // the knife dragged onto the crystal's figure
        var knife = GameObject.Find("Entrants").GetComponent<EntrantManager>().Entrant.GetHand().GetCard(3).transform;
        Vector3 home = knife.localPosition;
        knife.localPosition = home + Vector3.up * 3;
        Drop(5, 1, 2);
        Assert.Equal(Phase.Turn1DropCrystal1, TutorialPhase);
        Assert.Equal(hand, Game.Instance.PlayerEntrant().Hand);
        Assert.Equal(home, knife.localPosition);

        // the crystal is taken
        Drop(1, 1, 2);
        Assert.Equal(Phase.Turn1DropCrystal2, TutorialPhase);
        Assert.Equal(new[] { 1, 1, 5, 5 }, Game.Instance.PlayerEntrant().Hand);
        Assert.Equal(new[] { 0 }, Game.Instance.Table.Pile(2));
    }

    /// <summary>
    /// What each drop phase asks for: card, destination type (1 table, 2 supply) and index.
    /// </summary>
    static readonly Dictionary<Phase, int[]> expectedDrops = new Dictionary<Phase, int[]>
    {
        { Phase.Turn1DropCrystal1, new[] { 1, 1, 2 } }, { Phase.Turn1DropCrystal2, new[] { 1, 1, 2 } },
        { Phase.Turn1DropCrystal3, new[] { 1, 1, 2 } }, { Phase.Turn1DropKnife1, new[] { 5, 1, 0 } },
        { Phase.Turn1DropKnife2, new[] { 5, 1, 0 } },
        { Phase.Turn2DropCrystal1, new[] { 1, 2, 0 } }, { Phase.Turn2DropCrystal2, new[] { 1, 2, 0 } },
        { Phase.Turn2DropLongSword, new[] { 6, 1, 0 } }, { Phase.Turn2DropKnife1, new[] { 5, 1, 0 } },
        { Phase.Turn2DropKnife2, new[] { 5, 1, 2 } },
        { Phase.Turn3DropBash, new[] { 1000, 1, 2 } }, { Phase.Turn3DropPoison, new[] { 10, 2, 0 } },
        { Phase.Turn3DropRump1, new[] { 1, 1, 0 } }, { Phase.Turn3DropRump2, new[] { 1, 1, 0 } },
        { Phase.Turn3DropRump3, new[] { 1, 1, 0 } }, { Phase.Turn3DropRump4, new[] { 5, 1, 2 } },
        { Phase.Turn4DropCrystal1, new[] { 1, 2, 1 } }, { Phase.Turn4DropCrystal2, new[] { 1, 2, 1 } },
        { Phase.Turn4DropCrystal3, new[] { 1, 2, 1 } }, { Phase.Turn4DropCrystal4, new[] { 19, 2, 1 } },
        { Phase.Turn5DropT, new[] { 1105, 2, 2 } }, { Phase.Turn5DropBash, new[] { 1000, 1, 1 } },
        { Phase.Turn5DropLongSword, new[] { 6, 1, 1 } }, { Phase.Turn5DropKnife1, new[] { 5, 1, 1 } },
        { Phase.Turn5DropKnife2, new[] { 5, 1, 1 } },
    };

    static readonly Phase[] endTurns =
    {
        Phase.Turn1PushEndTurn, Phase.Turn2PushEndTurn, Phase.Turn3PushEndTurn, Phase.Turn5PushEndTurn,
    };

    [Fact]
    public void TutorialPlaysThroughToAvatarRegistration()
    {
        StartTutorial();
        // six panels, each of the first five waiting for a tap
        TapUntil(() => TutorialPhase == Phase.WaitDeckSelect);
        ChooseDeck("Deck2");

        var prices = new List<int>();
        var dropped = new List<Phase>();
        Func<bool> registered = () => SceneManager.GetSceneByName("Register").isLoaded;
        while (!registered())
        {
            TapUntil(() => expectedDrops.ContainsKey(TutorialPhase) || Array.IndexOf(endTurns, TutorialPhase) >= 0 || registered());
            Phase phase = TutorialPhase;
            if (expectedDrops.ContainsKey(phase))
            {
                int[] drop = expectedDrops[phase];
                Drop(drop[0], drop[1], drop[2]);
                Assert.NotEqual(phase, TutorialPhase);
                dropped.Add(phase);
                if (phase.ToString().Contains("Crystal") && drop[1] == 2)
                {
                    prices.Add(Game.Instance.PlayerEntrant().SupplyPrices[drop[2]]);
                }
            }
            else if (!registered())
            {
                BattleServerSwitcher.Instance.CsEntrantOnCancelAction();
                Assert.NotEqual(phase, TutorialPhase);
            }
        }
        Assert.Equal(1, Player.Instance.StarterDeck);
        Assert.Equal(expectedDrops.Keys, dropped);
        // the supply card's price falls one a crystal, to 0 on the last
        Assert.Equal(new[] { 1, 0, 3, 2, 1, 0 }, prices);
        Assert.Equal(MainController.SceneState.Register, MainController.Instance.State);
        Assert.Equal(PlayerState.AvatarRegister, Player.Instance.GetState());
        Assert.False(SceneManager.GetSceneByName("Battle").isLoaded);
        // the scripted events were replayed onto the board: 50 hp less the 24 the script takes
        Assert.Equal(26, Game.Instance.PlayerEntrant().HP);
        Assert.Empty(EngineHost.Errors);
    }
}
