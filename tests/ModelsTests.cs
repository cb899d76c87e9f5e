/*
 * Loads the master data through ConstLoader on a fresh engine and checks what the models make of
 * it: lookups, an avatar built from an AvatarParam, notice sorting, the build version check and
 * deck usability. Credentials and language are checked across two engine starts on one data
 * folder. The param builders set their 24 per-slot fields by reflection; LoadMasterData has to run
 * before anything reads the lookup tables.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Unlight.Models;
using Xunit;

/// <summary>
/// The master data through ConstLoader, the rules the models rest on, and the player's
/// credentials and language.
/// </summary>
public class ModelsTests
{
    static ConstLoader NewLoader()
    {
        // BuildVersion is set only after some engine frames, hence the wait.
        var go = new GameObject("MainController");
        var loader = go.AddComponent<ConstLoader>();
        Assert.True(EngineHost.RunUntil(() => loader.BuildVersion != null, 5));
        return loader;
    }

    static void LoadMasterData()
    {
        TestHost.FreshEngine();
        var loader = NewLoader();
        loader.StartCoroutine(loader.LoadStart(1, 0, 0, 1, 0));
        Assert.True(EngineHost.RunUntil(() => loader.Loaded, 10));
    }

    static int[] Deck(params int[] firstCards)
    {
        // 24 slots of card 1 with the given ids at the front; Deck(1000, 0) gives 1000, 0, then 22
        // ones.
        var ids = Enumerable.Repeat(1, 24).ToArray();
        firstCards.CopyTo(ids, 0);
        return ids;
    }

    static AvatarParam NewAvatarParam()
    {
        // Parts 1 and 8 are worn, 7 is not; inventory 1 and 2 are copies of card 1 and inventory 3
        // of card 5; character 11's level 99 lies above the level table.
        var p = new AvatarParam
        {
            id = 7, name = "tester", gems = 30, level = 2,
            partNum = 3, partInvIdSet = new[] { 11, 12, 13 }, partIdSet = new[] { 1, 8, 7 },
            partUsedSet = new[] { 1, 1, 0 }, partEndAtSet = new[] { 0, 0, 0 },
            deckIdSet = new[] { 100 }, deckNameSet = "Deck A", deckVerifiedSet = "True",
            nextIdxTwoSet = new[] { 8 }, nextIdxThreeSet = new[] { 16 },
            cardInvIdSet = new[] { 1, 2, 3 }, cardInvCcIdSet = new[] { 1, 1, 5 },
            clCharaIDSet = new[] { 3, 11 }, clLevelSet = new[] { 2, 99 }, clPointSet = new[] { 10, 0 },
        };
        int[] deck = Deck(1000, 1000, 5, 5, 6, 6);
        for (int n = 1; n <= 24; n++)
        {
            // Fields deckCard1IdSet to deckCard24IdSet each hold one element, since this avatar
            // has one deck.
            typeof(AvatarParam).GetField("deckCard" + n + "IdSet").SetValue(p, new[] { deck[n - 1] });
        }
        return p;
    }

    static SupplyCardDeckParam NewDeckParam(int[] ids)
    {
        var p = new SupplyCardDeckParam { id = 1, name = "d", nextIdxTwo = 8, nextIdxThree = 16 };
        for (int n = 1; n <= 24; n++)
        {
            typeof(SupplyCardDeckParam).GetField("id" + n).SetValue(p, ids[n - 1]);
        }
        return p;
    }

    [Fact]
    public void ConstLoaderFillsTheModelsAndAnAvatarIsBuiltFromThem()
    {
        LoadMasterData();

        // Every card the tutorial deals or checks is in the table.
        foreach (int id in new[] { 1, 5, 6, 10, 19, 1000, 1105, 1310, 10000, 10001, 10002, 10004 })
        {
            // A found card's Id equals the id asked for; an unknown id gives a card with Id 0 and
            // an empty name.
            Assert.Equal(id, Unlight.Models.Card.ID(id).Id);
        }
        Assert.Equal(1, Unlight.Models.Card.ID(1).GP);
        Assert.Equal(1, Unlight.Models.Card.ID(5).DropType);
        Assert.True(Unlight.Models.Card.ID(5).BP > 0);
        Assert.Equal(0, Unlight.Models.Card.ID(0).Id);
        Assert.Equal(0, Unlight.Models.Card.ID(987654).Id);
        Assert.Equal(string.Empty, Unlight.Models.Card.ID(987654).Name);
        Assert.Equal(3, AvatarPart.ID(8).Type);
        Assert.Equal(new[] { 600 }, AvatarPart.ID(1).EquipLayers);
        Assert.NotEqual(string.Empty, Power.ID(1).Caption);
        Assert.Equal(5, Stage.ID(1).MaxTurn);
        Assert.Equal((int)TalkKind.EndGame, Talk.ID(1).Kind);
        Assert.Equal(1, Notice.ID(3).Kind);
        Assert.NotNull(Unlight.Models.RealMoneyItem.Index(0).Name);

        var avatar = new Unlight.Models.Avatar(NewAvatarParam());
        Assert.Equal("tester", avatar.Name);
        var deck = Assert.Single(avatar.SupplyCardDecks);
        Assert.Equal("Deck A", deck.Name);
        Assert.True(deck.Verified);
        Assert.True(deck.IsUsable());
        // The first eight slots, ending where nextIdxTwo (8) begins the next section.
        Assert.Equal(new[] { 1000, 1000, 5, 5, 6, 6, 1, 1 }, deck.CharactorSet(0).Select(c => c.Id));
        Assert.Equal(2, avatar.Cards[1].Count);
        Assert.Single(avatar.Cards[5]);
        Assert.Equal(2, avatar.GetCardsMaxNumInDecks(1000));
        // Equipped parts come in type (layer) order: skin (3) before hair (6); the eye is not worn.
        Assert.Equal(new[] { 8, 1 }, avatar.GetEquipedParts().Select(p => p.PartsID));
        // Levels above the top of Const.CharaLevelExpTable read as the top level.
        Assert.Equal(2, avatar.GetCharacterLv(3));
        Assert.Equal(Const.CharaLevelExpTable.Length - 1, avatar.GetCharacterLv(11));

        // A rebuilt avatar (a restart) holds its own parts only.
        var again = new Unlight.Models.Avatar(NewAvatarParam());
        // Building again from the same param still gives two worn parts, not four.
        Assert.Equal(new[] { 8, 1 }, again.GetEquipedParts().Select(p => p.PartsID));
    }

    [Fact]
    public void SetNoticesSortsNewsAndPresents()
    {
        LoadMasterData();
        var player = Player.Instance;
        // Notices 1, 2: news (kind 0); 3: present (kind 1); 4: present (kind 2); 5: kind 3.
        player.SetNotices(new[] { 21, 22, 23, 24, 25, 26 }, new[] { 1, 2, 3, 4, 3, 5 },
            new[] { 0, 1, 0, 0, 1, 0 }, "a|b|c|d|e|f");

        Assert.Equal(2, player.NewsNoticeCount);
        Assert.Equal(2, player.PresentNoticeCount);
        Assert.Equal(0, player.GetPresentNotice(0).Readed);
        Assert.Equal(0, player.GetPresentNotice(1).Readed);

        // A later list replaces the earlier one.
        player.SetNotices(new[] { 31 }, new[] { 4 }, new[] { 0 }, "x");
        Assert.Equal(0, player.NewsNoticeCount);
        Assert.Equal(1, player.PresentNoticeCount);
    }

    [Fact]
    public void BuildVersionCheckRejectsAnOlderClient()
    {
        TestHost.FreshEngine();
        var loader = NewLoader();
        Version v = loader.BuildVersion;
        Func<int, int, int, bool> check = (major, minor, revision) =>
        {
            // Drives the coroutine to its end in one go, then reads the flag it set.
            var e = loader.BuildVersionCheck(major, minor, revision);
            while (e.MoveNext()) { }
            return loader.BuildVerOK;
        };

        // A version above the build in minor, major or revision fails; an equal or lower one
        // passes.
        Assert.False(check(v.Major, v.Minor + 1, 0));
        Assert.False(check(v.Major + 1, 0, 0));
        // Version.Build is -1 when the version has no build part, so it is raised to 0 first.
        Assert.False(check(v.Major, v.Minor, Math.Max(v.Build, 0) + 1));
        Assert.True(check(v.Major, v.Minor, Math.Max(v.Build, 0)));
        Assert.True(check(0, 0, 0));
    }

    [Fact]
    public void SupplyDeckIsUsableOnlyWithACardInEverySlot()
    {
        LoadMasterData();
        Assert.True(new SupplyCardDeck(NewDeckParam(Deck(1000, 1105))).IsUsable());
        Assert.False(new SupplyCardDeck(NewDeckParam(Deck(1000, 0))).IsUsable());
        // An id the master data does not know counts as an empty slot.
        Assert.False(new SupplyCardDeck(NewDeckParam(Deck(424242))).IsUsable());

        var deck = new SupplyCardDeck(NewDeckParam(Deck()));
        // Updating a usable deck to one with an empty first slot makes it unusable.
        deck.UpdateCards(true, 8, 16, Deck(0));
        Assert.False(deck.IsUsable());
    }

    [Fact]
    public void CredentialsAndLanguageAreKeptAcrossRuns()
    {
        string dir = TestHost.FreshEngine();
        var first = Player.Instance;
        // A fresh engine has already written ulcod.data with a 32-character name and a
        // 16-character password.
        Assert.True(File.Exists(Path.Combine(dir, "ulcod.data")));
        Assert.Equal(32, first.Name.Length);
        Assert.Equal(16, first.Password.Length);
        Assert.Equal(PlayerState.UNREGISTERED, first.GetState());
        first.SetLangInt(1);

        // Next launch, same data folder.
        EngineHost.Reset(dir);
        Player.ReLoad();
        var next = Player.Instance;
        Assert.Equal(first.Name, next.Name);
        Assert.Equal(first.Password, next.Password);
        Assert.Equal(1, next.Lang);
        Assert.Equal(PlayerState.Registered, next.GetState());
    }

    [Fact]
    public void ServerIndexIsInRangeForEveryName()
    {
        TestHost.FreshEngine();
        var player = Player.Instance;
        for (int i = 0; i < 64; i++)
        {
            player.SetData("player" + i, "pass");
            // For three servers every one of the 64 names maps to 0, 1 or 2; with one server the
            // index is 0.
            Assert.InRange(player.ServerIndex(3), 0, 2);
        }
        Assert.Equal(0, player.ServerIndex(1));
    }
}
