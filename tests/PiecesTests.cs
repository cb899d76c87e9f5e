using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unlight.Models;
using Xunit;

/// <summary>
/// The battle screen's pieces in the Battle scene against the stand-in; the select
/// events and answers the stand-in never sends are given to BattleServer as if it had.
/// </summary>
public class PiecesTests : System.IDisposable
{
    static readonly int[] Hand = { 1, 1, 5, 5, 6 };

    /// <summary>
    /// Boots to the title (master data loaded, the battle server known), opens the room a match
    /// would and switches to the battle, which the stand-in deals: turn 1 opens the dice 2, 3, 5.
    /// </summary>
    static Transform DealtBattle()
    {
        TestHost.FreshEngine();
        Boot.Create("http://127.0.0.1:" + TestHost.Servers.HttpPort + "/");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded && BattleServer.Instance.Address != null));
        Player.Instance.MatchRoomID = TestHost.Servers.Get<GameServer.MatchService>().Open(Player.Instance.UID, 1, 0).Id;
        MainController.Instance.SwitchState(MainController.SceneState.Battle);
        Assert.True(EngineHost.RunUntil(() => Game.Instance != null && Game.Instance.Going && Game.Instance.PlayerEntrant().Hand.Length > 0));
        return GameObject.Find("BattleUICanvas").transform;
    }

    public void Dispose()
    {
        BattleServer.Instance.Close();
        AuthServer.Instance.Close();
        LobbyServer.Instance.Close();
        DataServer.Instance.Close();
        // what arrived before the close reaches this battle, not the next test's
        Frames(0.3f);
    }

    static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.1f) EngineHost.Step(0.1f);
    }

    [Fact]
    public void SelectorKeepsPicksWithinMayAndMust()
    {
        var selector = DealtBattle().GetComponentInChildren<CardSelector>(true);
        var server = BattleServer.Instance;
        var ok = selector.transform.Find("OKButton").GetComponent<Button>();
        var counter = selector.transform.Find("Counter").GetComponent<TextMeshProUGUI>();
        System.Func<int, bool> check = i => selector.transform.Find("Slot" + i + "/Check").GetComponent<SpriteRenderer>().sprite == selector.CheckSprite;
        // a button pressed, then frames until its answer (or its page move) has shown
        System.Action<string, System.Func<bool>> press = (name, shown) =>
        {
            selector.transform.Find(name).GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.RunUntil(shown));
        };

        // the stand-in starts no pick of its own, so its start event is given here
        server.ScEntrantStartTmpSelectFromHandEvent(Hand, 2, 1, 0);
        Assert.True(EngineHost.RunUntil(() => BattleController.Instance.IsCardSelectorOpened));
        Assert.Equal("0/2", counter.text);
        Assert.False(ok.interactable);

        // each pick shows once the server's answer comes back; with must 1 a second pick adds
        press("Slot0", () => counter.text == "1/2");
        Assert.True(ok.interactable);
        press("Slot2", () => counter.text == "2/2");
        Assert.True(check(0) && check(2));
        // at may a further answer checks nothing more
        server.ScEntrantSelectTmpCardSuccessEvent(5, 3);
        Frames(0.1f);
        Assert.Equal("2/2", counter.text);
        Assert.False(check(3));
        press("Slot0", () => counter.text == "1/2");

        ok.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => !BattleController.Instance.IsCardSelectorOpened));

        // with may 1 a second pick swaps the first out, also once the first is paged off the row
        server.ScEntrantStartTmpSelectFromHandEvent(new[] { 1, 1, 5, 5, 6, 6, 1 }, 1, 1, 0);
        Assert.True(EngineHost.RunUntil(() => BattleController.Instance.IsCardSelectorOpened));
        press("Slot0", () => check(0));
        press("RightButton", () => !check(0));
        press("Slot4", () => check(4));
        Assert.Equal("1/1", counter.text);
        press("LeftButton", () => !check(4));
        Assert.False(check(0));
    }

    [Fact]
    public void DiceCountsShowEachColour()
    {
        var counts = DealtBattle().GetComponentInChildren<DiceCountInfo>(true);
        var shown = Enumerable.Range(1, 5).Select(c => counts.transform.Find("Color" + c + "/Count").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(new[] { "0", "1", "1", "0", "1" }, shown);
        Assert.False(counts.transform.Find("Color1/Dice").gameObject.activeSelf);
        Assert.True(counts.transform.Find("Color2/Dice").gameObject.activeSelf);
    }

    [Fact]
    public void DamageNumbersGoBackToThePoolAndAreReused()
    {
        var canvas = DealtBattle();
        var pool = CardPoolManager.Instance;
        var first = pool.GetFreeDamage();
        first.Damage(Vector3.zero, 3);
        // a number still showing hands the next hit to another from the pool
        first.Damage(Vector3.zero, 5);
        Frames(0.2f);
        var made = canvas.GetComponentsInChildren<DamageNum>(true);
        Frames(2f);
        Assert.All(made, d => Assert.False(d.gameObject.activeSelf));
        var again = new[] { pool.GetFreeDamage(), pool.GetFreeDamage() };
        Assert.Contains(first, again);
        Assert.Equal(made.Length, canvas.GetComponentsInChildren<DamageNum>(true).Length);
    }

    [Fact]
    public void FaderEndsOnItsTargetWhateverTheCurve()
    {
        TestHost.FreshEngine();
        var go = new GameObject("Fader");
        var group = go.AddComponent<CanvasGroup>();
        var fader = go.AddComponent<AlphaFader>();
        group.alpha = 0.3f;
        fader.fadeOutAlpha = 0.2f;
        fader.animCurve = AnimationCurve.Linear(0, 0, 1, 0.5f);
        fader.FadeOut();
        EngineHost.Step(0.5f);
        Assert.Equal(0.275f, group.alpha, 3);
        EngineHost.Step(0.6f);
        Assert.Equal(0.2f, group.alpha, 3);
        fader.FadeIn();
        Frames(1.2f);
        Assert.Equal(1f, group.alpha, 3);
    }

    [Fact]
    public void ARolledDieKeepsTheColourItLandsOn()
    {
        TestHost.FreshEngine();
        var dice = new GameObject("Dice").AddComponent<Dice>();
        dice.GetRollSequence(2, Vector3.zero, Vector3.one, Vector3.one);
        Assert.Equal(2, dice.Color);
    }
}
