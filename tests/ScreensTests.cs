/*
 * Drives the lobby and dark-room screens end to end. Each test boots a session with Net.NewAvatar,
 * moves between scenes through MainController and advances the engine with EngineHost.RunUntil or
 * Step until a UI or model condition holds, then ends with Net.Close. Server-side state is read
 * through Net.Stored, and writes to it take Net.Servers.Lock. The dark-room tests share helpers:
 * one enters the shop, one fires the pack-opening animation events by reflection in clip order,
 * and one lists owned card copies so drawn cards can be found by difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unlight.Models;
using Xunit;

/// <summary>
/// The lobby's and the dark room's screens, through the example's
/// scene table against the stand-in (Net boots and registers).
/// </summary>
public class ScreensTests
{
    /// <summary>
    /// Both checks are needed, because the controller's state can change before the Unity scene
    /// named after the enum value has finished loading.
    /// </summary>
    static bool InScene(MainController.SceneState s)
    {
        return MainController.Instance.State == s && SceneManager.GetSceneByName(s.ToString()).isLoaded;
    }

    static Text TextOf(string objectName)
    {
        // GameObject.Find returns null for a missing or inactive object, so a wrong name fails
        // here with a NullReferenceException rather than an assertion.
        return GameObject.Find(objectName).GetComponent<Text>();
    }

    [Fact]
    public void ADeckChosenInDeckSelectIsEditedAndARefusedNameGoesBack()
    {
        Net.NewAvatar();
        var deck = Player.Instance.Avatar.SupplyCardDecks[0];
        MainController.Instance.SwitchState(MainController.SceneState.DeckSelect);
        Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<DeckSelectDeck>().Length == 2));
        EngineHost.Step(0.1f);
        // Single throws unless exactly one button has Index 0, which catches duplicated deck
        // widgets.
        var edit = UnityEngine.Object.FindObjectsOfType<DeckSelectButton>().Single(b => b.Index == 0);
        edit.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(0, DeckSelectController.SelectedDeckIndex);
        // The edit scene counts as ready only once its name field shows the saved name.
        Assert.True(EngineHost.RunUntil(() => InScene(MainController.SceneState.DeckEdit) && TextOf("deckName").text == deck.Name));

        // a name the server refuses goes back to the saved one after the alert
        TextOf("deckName").text = "a,b";
        // The field already holds the refused text, so the test can check that dismissing the
        // alert restores deck.Name.
        LobbyServer.Instance.CsUpdateDeckName(deck.ID, "a,b");
        Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeSelf));
        Alerter.Instance.OkButton.onClick.Invoke();
        Assert.Equal(deck.Name, TextOf("deckName").text);
        Net.Close();
    }

    [Fact]
    public void ATransitionCodeTakesTheAccountToAnotherDevice()
    {
        Net.NewAvatar();
        string name = Player.Instance.Name, avatar = Player.Instance.Avatar.Name;
        var option = UnityEngine.Object.FindObjectOfType<OptionManager>();
        MainController.Instance.NewTransitionCode(option, Player.Instance.Password);
        Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeSelf));
        // The transition code is taken from the first line of the alert message.
        string code = Alerter.Instance.Message.text.Split('\n')[0];
        Alerter.Instance.OkButton.onClick.Invoke();
        // A condition that never holds makes RunUntil simply run the engine for 0.2 s and let
        // pending replies settle; its result is ignored.
        EngineHost.RunUntil(() => false, 0.2);
        Net.Close();

        // another device: its own new player, who enters the code
        Net.NewAvatar();
        option = UnityEngine.Object.FindObjectOfType<OptionManager>();
        // The second NewAvatar is a different player, and a bad code must leave that player in
        // place and only raise the alert.
        MainController.Instance.SetTransitionCode(option, "WRONG");
        Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeSelf));
        Assert.Equal("引き継ぎコードが正しくありません", Alerter.Instance.Message.text);
        Alerter.Instance.OkButton.onClick.Invoke();

        MainController.Instance.SetTransitionCode(option, code);
        Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeSelf));
        // The name has already changed when the success alert appears, before the re-login that
        // follows OK.
        Assert.Equal(name, Player.Instance.Name);
        Alerter.Instance.OkButton.onClick.Invoke();
        // logged in again from the credentials file, as the first device's player
        Assert.True(EngineHost.RunUntil(() => InScene(MainController.SceneState.Title) && Player.Instance.IsAvatarReady));
        Assert.Equal(name, Player.Instance.Name);
        Assert.Equal(avatar, Player.Instance.Avatar.Name);
        Net.Close();
    }

    [Fact]
    public void ThePromoCodeOfTheLaunchLinkIsSentFromTheLobby()
    {
        // The link is set before the session boots so that the lobby sees it. The finally block
        // clears it so that later tests don't inherit the promo.
        Device.LaunchIntent.Data = "cardgame://open?promo=WELCOME";
        try
        {
            Net.NewAvatar();
            Assert.True(EngineHost.RunUntil(() => Player.Instance.Avatar.Gems == 400));
            // back in the lobby the code goes again, and gives nothing more
            MainController.Instance.SwitchState(MainController.SceneState.DeckSelect);
            Assert.True(EngineHost.RunUntil(() => InScene(MainController.SceneState.DeckSelect)));
            MainController.Instance.SwitchState(MainController.SceneState.Lobby);
            Assert.True(EngineHost.RunUntil(() => InScene(MainController.SceneState.Lobby)));
            EngineHost.RunUntil(() => false, 0.3);
            // Both the server's count and the client's count stay at 400, so resending the code on
            // return to the lobby credits nothing.
            Assert.Equal(400, Net.Stored.Gems);
            Assert.Equal(400, Player.Instance.Avatar.Gems);
        }
        finally
        {
            Device.LaunchIntent.Data = null;
            Net.Close();
        }
    }

    [Fact]
    public void DeckTabsFilterByNamePriceAndColour()
    {
        // No network session is started here. The constants are loaded directly, and LoadStart is
        // only started once BuildVersion is set.
        TestHost.FreshEngine();
        var loader = new GameObject("MainController").AddComponent<ConstLoader>();
        Assert.True(EngineHost.RunUntil(() => loader.BuildVersion != null, 5));
        loader.StartCoroutine(loader.LoadStart(1, 0, 0, 1, 0));
        Assert.True(EngineHost.RunUntil(() => loader.Loaded, 10));
        // Only the ids matter to the filter, so every inventory list is empty.
        var cards = new[] { 1, 6, 19, 1000, 1105 }
            .Select(id => new KeyValuePair<int, List<CardInventory>>(id, new List<CardInventory>())).ToList();
        Func<List<KeyValuePair<int, List<CardInventory>>>, int[]> ids = l => l.Select(kv => kv.Key).ToArray();

        var tabs = new SegmentDeckTabs();
        // With no criteria, Filtering hands back the very same list instance.
        Assert.Same(cards, tabs.Filtering(cards));
        tabs.AddCriteria(SegmentDeckTabs.FilterType.Name, "クリスタル");
        Assert.Equal(new[] { 1, 19 }, ids(tabs.Filtering(cards)));
        // Adding an empty name clears the name filter, so the next result again spans every name.
        tabs.AddCriteria(SegmentDeckTabs.FilterType.Name, "");

        // prices 1 to 3 off: by price 4 (6, 1105) then 5 (1000); then white off: by colour
        tabs.RemoveCriteria(SegmentDeckTabs.FilterType.Price, new[] { 1, 2, 3 });
        Assert.Equal(new[] { 6, 1105, 1000 }, ids(tabs.Filtering(cards)));
        tabs.RemoveCriteria(SegmentDeckTabs.FilterType.Color, new[] { 0 });
        // Removing colour 0 drops card 6, leaving only the price-4 and price-5 cards that are not
        // white.
        Assert.Equal(new[] { 1000, 1105 }, ids(tabs.Filtering(cards)));
        tabs.AddCriteria(SegmentDeckTabs.FilterType.Color, new[] { 0 });
        Assert.Equal(new[] { 1000, 1105, 6 }, ids(tabs.Filtering(cards)));
    }

    // ---- the dark room ----

    static DarkroomController EnterDarkroom()
    {
        // The shop is entered the way a player would, by clicking the lobby's DarkroomButton.
        GameObject.Find("DarkroomButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => DarkroomController.Instance != null && InScene(MainController.SceneState.Darkroom)));
        Assert.True(Player.Instance.IsRealMoneyShop);
        return DarkroomController.Instance;
    }

    /// <summary>Plays what the pack's animation clips do: their events, in clip order.</summary>
    static void AnimationEvent(Animator animator, string name, params object[] args)
    {
        // GetMethod looks up the non-public handler by name; an unknown name gives null, and
        // Invoke then throws.
        typeof(LotAnimationEvent).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(animator.GetComponent<LotAnimationEvent>(), args);
    }

    static void OpenFirstPack(DarkroomController dr)
    {
        Assert.True(EngineHost.RunUntil(() => !dr.uiCanvasGroup.gameObject.activeSelf));
        // The mouse is clicked every frame until the touch button has moved below y = 0.
        Assert.True(EngineHost.RunUntil(() => { Input.ClickMouse(0); return dr.LotTouchButton.localPosition.y < 0; }));
        AnimationEvent(dr.PackOpenAnimator, "PackOpen");
        AnimationEvent(dr.PackOpenAnimator, "PackOpened");
        AnimationEvent(dr.CameraAnimator, "CameraAngleDowned");
        EngineHost.Step(0.1f);
        EngineHost.Step(0.1f);
        AnimationEvent(dr.CardsAnimator, "CardAnimationStarted");
        // One rare-card effect event fires for each card index from 0 to 4.
        for (int i = 0; i < 5; i++)
        {
            AnimationEvent(dr.CardsAnimator, "PlayRareCardEffect", i);
        }
        AnimationEvent(dr.CardsAnimator, "CardsAnimationComplete");
        Assert.True(EngineHost.RunUntil(() => dr.LotOkButton.gameObject.activeSelf));
    }

    static List<int> CardCopies()
    {
        // Each inventory entry yields its card id once, so two copies of a card appear twice in
        // the list.
        return Player.Instance.Avatar.Cards.SelectMany(kv => kv.Value.Select(c => kv.Key)).ToList();
    }

    [Fact]
    public void AGemPackTakesItsGemsAndOpensWithItsCardsShown()
    {
        Net.NewAvatar();
        var dr = EnterDarkroom();
        Assert.Equal("300", dr.GemText.text);
        Assert.Equal("¥120", dr.RealMoneyItems[0].Price.text);
        // 300 gems: the one-pack item (100) can be bought, the five-pack item (450) not
        Assert.True(dr.RealMoneyItems[2].Button.interactable);
        Assert.False(dr.RealMoneyItems[3].Button.interactable);

        var before = CardCopies();
        dr.RealMoneyItems[2].Button.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => dr.GemText.text == "200"));
        Assert.Equal(200, Net.Stored.Gems);

        OpenFirstPack(dr);
        var drawn = CardCopies();
        // List.Remove drops a single occurrence per id, so drawn keeps exactly the new copies,
        // duplicates included.
        foreach (int id in before)
        {
            drawn.Remove(id);
        }
        Assert.Equal(drawn.OrderBy(i => i), dr.GachaCards.Select(c => c.ID).OrderBy(i => i));
        dr.ClickLotOkButton();
        // Confirming the pack marks every drawn id with the DarkRoom flag.
        Assert.True(EngineHost.RunUntil(() => drawn.All(id => FlagManager.Instance.HasFlag(id, FlagManager.Kind.DarkRoom))));
        Assert.True(EngineHost.RunUntil(() => dr.uiCanvasGroup.gameObject.activeSelf && dr.RealMoneyItems[2].Button.enabled));
        Net.Close();
    }

    [Fact]
    public void SkippingShowsEveryCardAndRealMoneyIsNeverPaid()
    {
        Net.NewAvatar();
        // The lock keeps this write from racing the server's handling of the stored data.
        lock (Net.Servers.Lock)
        {
            Net.Stored.Gems = 1000;
        }
        // entering the shop settles purchases: the server's count comes back
        var dr = EnterDarkroom();
        // The five-pack becomes buyable only after the shop settles and reports the server's 1000
        // gems.
        Assert.True(EngineHost.RunUntil(() => dr.RealMoneyItems[3].Button.interactable));
        dr.RealMoneyItems[3].Button.onClick.Invoke();
        OpenFirstPack(dr);
        dr.ClickSkipButton();
        var viewer = dr.LotCardViewer;
        Assert.True(viewer.gameObject.activeSelf);
        // Twenty-five cards are shown in total, five for each of the five packs, though only the
        // first pack was animated.
        Assert.Equal(25, viewer.GetComponentsInChildren<Card>().Length);
        viewer.OnClose();
        Assert.True(EngineHost.RunUntil(() => !viewer.gameObject.activeSelf && dr.RealMoneyItems[0].Button.enabled));
        // Worked example: 1000 gems minus 450 for the five-pack leaves 550.
        Assert.Equal("550", dr.GemText.text);

        // a real-money item: the store answers unpaid; a receipt sent anyway is refused
        dr.RealMoneyItems[0].Button.onClick.Invoke();
        // The alert is checked with no engine step in between, so the unpaid answer arrives within
        // the click.
        Assert.Equal("購入できませんでした", Alerter.Instance.Message.text);
        Alerter.Instance.OkButton.onClick.Invoke();
        LobbyServer.Instance.CsCheckRealMoneyItem("receipt");
        EngineHost.RunUntil(() => false, 0.3);
        // The refused receipt leaves both the stored count and the shown count at 550.
        Assert.Equal(550, Net.Stored.Gems);
        Assert.Equal("550", dr.GemText.text);
        Net.Close();
    }
}
