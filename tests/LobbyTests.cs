using System.Linq;
using GameServer;
using UnityEngine;
using Unlight.Models;
using Xunit;
using State = MainController.SceneState;

/// <summary>The lobby's work through LobbyServer and the lobby stand-in.</summary>
public class LobbyTests
{
    static Unlight.Models.Avatar Avatar { get { return Player.Instance.Avatar; } }

    static bool Alert(string message)
    {
        return Alerter.Instance.Panel.activeSelf && Alerter.Instance.Message.text == message;
    }

    /// <summary>
    /// The lobby answers one connection in order: once the keep-alive is back, so is everything sent
    /// before it (and a frame later, what its handlers queued has run).
    /// </summary>
    static void Answered()
    {
        // Clearing first stops a keep-alive logged earlier from ending the wait at once; callers
        // use this where the answer may change nothing the test could wait on.
        EngineHost.Logs.Clear();
        LobbyServer.Instance.CsKeepAlive();
        Assert.True(EngineHost.RunUntil(() => Net.Logged("LobbyServer: Keep Alive")));
        EngineHost.Step(0.02f);
    }

    [Fact]
    public void AnAvatarIsCreatedWithTheLookChosen()
    {
        Net.Register();
        // a name too long
        LobbyServer.Instance.CsCreateAvatar("ThirteenChars", RegisterController.Instance.PartSets[1], 0, "Deck");
        Assert.True(EngineHost.RunUntil(() => Alert("アバターを作成できませんでした")));
        Alerter.Instance.OkButton.onClick.Invoke();

        string look = RegisterController.Instance.PartSets[1];
        // The third argument picks the starter deck, here index 2, checked against
        // LobbyService.StarterDecks below along with the deck name.
        LobbyServer.Instance.CsCreateAvatar("Alice", look, 2, "Mine");
        Assert.True(EngineHost.RunUntil(() => Player.Instance.IsAvatarReady && MainController.Instance.IsLobby()));
        // The look is a comma-separated list of part ids; both sides are sorted since worn parts
        // come back in layer order.
        Assert.Equal(look.Split(',').Select(int.Parse).OrderBy(i => i), Avatar.GetEquipedParts().Select(p => p.PartsID).OrderBy(i => i));
        Assert.Equal("Mine", Avatar.SupplyCardDecks.Single().Name);
        Assert.Equal(LobbyService.StarterDecks[2], Avatar.SupplyCardDecks[0].Cards.Select(c => c.Id));
        Assert.Equal(LobbyService.StartGems, Avatar.Gems);
        Net.Close();
    }

    [Fact]
    public void DecksAreCreatedRenamedUpdatedAndDeleted()
    {
        Net.NewAvatar();
        Net.To(State.DeckEdit, () => DeckEditController.Instance != null);
        var first = Avatar.SupplyCardDecks[0];
        int[] cards = first.Cards.Select(c => c.Id).ToArray();

        // Built from the first deck's cards with sections at 8 and 16, so the new deck is full and
        // verified.
        LobbyServer.Instance.CsCreateDeck("Second", 8, 16, cards);
        Assert.True(EngineHost.RunUntil(() => Avatar.SupplyCardDecks.Count == 2));
        var second = Avatar.SupplyCardDecks[1];
        Assert.NotEqual(first.ID, second.ID);
        Assert.True(second.Verified);

        LobbyServer.Instance.CsUpdateDeckName(second.ID, "Renamed");
        // Emptying one slot makes the deck unusable; the lobby answers in order, so once Verified
        // drops the rename has been answered too.
        cards[3] = 0;
        LobbyServer.Instance.CsUpdateDeck(second.ID, 8, 16, cards);
        Assert.True(EngineHost.RunUntil(() => !second.Verified));
        Assert.Equal("Renamed", second.Name);
        Assert.Equal(0, second.Cards[3].Id);

        LobbyServer.Instance.CsDeleteDeck(second.ID);
        Assert.True(EngineHost.RunUntil(() => Avatar.SupplyCardDecks.Count == 1));

        Net.Close();
    }

    /// <summary>A deck is usable only full, in three sections in order, holding no more copies of a card than the avatar owns.</summary>
    [Theory]
    [InlineData(1401, 8, 16, false)]
    public void ADeckIsVerifiedByTheCardsTheAvatarOwns(int replace, int nextTwo, int nextThree, bool verified)
    {
        Net.NewAvatar();
        var deck = Avatar.SupplyCardDecks[0];
        int[] cards = deck.Cards.Select(c => c.Id).ToArray();
        // 0 keeps slot 5 as it was; a negative value empties it; anything else puts that card id
        // there.
        if (replace != 0)
        {
            cards[5] = replace < 0 ? 0 : replace;
        }
        LobbyServer.Instance.CsUpdateDeck(deck.ID, nextTwo, nextThree, cards);
        Answered();
        // The section index and the card are stored even when the deck fails to verify.
        Assert.Equal(new[] { nextTwo, cards[5] }, new[] { deck.nextIdxTwo, deck.Cards[5].Id });
        Assert.Equal(verified, deck.Verified);
        Net.Close();
    }

    [Fact]
    public void CardsBreakDownIntoChaosiumAndAreMadeFromIt()
    {
        Net.NewAvatar();
        Net.To(State.DeckEdit, () => DeckEditController.Instance != null);
        // a long sword (price 4, white) gives 4 white chaosium
        int inv = Avatar.Cards[6].Single().InventoryID;
        LobbyServer.Instance.CsDecompositionCard(inv);
        Assert.True(EngineHost.RunUntil(() => !Avatar.Cards.ContainsKey(6)));
        Assert.Equal(4, Avatar.ChaosiumWhite);

        // a knife (price 2) costs twice its price
        int knives = Avatar.Cards[5].Count;
        // Making a knife at price 2 costs 4 white, which uses up the 4 just gained; the server's
        // stored chaosium, five colours, must be empty too.
        LobbyServer.Instance.CsCompositionCard(5);
        Assert.True(EngineHost.RunUntil(() => Avatar.Cards[5].Count == knives + 1));
        Assert.Equal(0, Avatar.ChaosiumWhite);
        lock (Net.Servers.Lock) Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Net.Stored.Chaosium);
        Net.Close();
    }

    /// <summary>Characters do not break down, and a card costs chaosium of its own colour.</summary>
    [Theory]
    [InlineData(true, 10000)]
    [InlineData(false, 5)]
    public void ChaosiumIsNotMadeFromCharactorsNorSpentWhenShort(bool decompose, int card)
    {
        Net.NewAvatar();
        if (decompose)
        {
            LobbyServer.Instance.CsDecompositionCard(Avatar.Cards[card][0].InventoryID);
        }
        else
        {
            LobbyServer.Instance.CsCompositionCard(card);
        }
        Assert.True(EngineHost.RunUntil(() => Alert(ErrorMessages.Get(12))));
        // The stored avatar still holds its 24 starter cards: nothing was taken or added.
        lock (Net.Servers.Lock) Assert.Equal(24, Net.Stored.Cards.Count);
        Net.Close();
    }

    [Fact]
    public void NoticesAreReadAndDeleted()
    {
        Net.NewAvatar();
        int news, present;
        lock (Net.Servers.Lock)
        {
            news = Net.Stored.Notices.Single(n => n.Id == 1).Inv;
            present = Net.Stored.Notices.Single(n => n.Id == 3).Inv;
        }
        // Reading the present lowers only the present count; news stays at 1 until deleted.
        LobbyServer.Instance.CsReadNotice(present, 0);
        Assert.True(EngineHost.RunUntil(() => Player.Instance.PresentNoticeCount == 0));
        Assert.Equal(1, Player.Instance.NewsNoticeCount);
        LobbyServer.Instance.CsDeleteNotice(news, 0);
        Assert.True(EngineHost.RunUntil(() => Player.Instance.NewsNoticeCount == 0));
        Net.Close();
    }

    [Fact]
    public void AnItemIsUsedOnce()
    {
        Net.NewAvatar();
        int item;
        lock (Net.Servers.Lock) item = Net.Stored.Items.Keys.Single();
        LobbyServer.Instance.CsUseItem(item);
        LobbyServer.Instance.CsUseItem(item);
        Answered();
        // Assert.Single with a value demands that exactly one log line equal it, so the item took
        // effect once though it was sent twice.
        Assert.Single(EngineHost.Logs, "<color=red>" + item + "</color>");
        lock (Net.Servers.Lock) Assert.Empty(Net.Stored.Items);
        Net.Close();
    }

    [Fact]
    public void AvatarPartsWornAreChanged()
    {
        Net.NewAvatar();
        Net.To(State.AvatarCloset, () => AvatarClosetController.Instance != null);
        int[] inv = Avatar.PartInvIdSet;
        // Parts are worn by inventory id, listed comma-separated; wearing the first and third
        // leaves exactly these two worn.
        LobbyServer.Instance.CsChangeAvatarPart(inv[0] + "," + inv[2]);
        Assert.True(EngineHost.RunUntil(() => Avatar.GetEquipedParts().Count == 2));
        Assert.Equal(new[] { inv[0], inv[2] }, Avatar.GetEquipedPartInvs().Select(p => p.InventoryID).OrderBy(i => i));
        Net.Close();
    }
}
