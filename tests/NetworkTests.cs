using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unlight.Models;
using Unlight.Network;
using Xunit;

/// <summary>What the auth, lobby and data tests share: the program booted against the stand-in.</summary>
static class Net
{
    public static StandIn Servers { get { return TestHost.Servers; } }

    public static void Boot()
    {
        // global:: is needed because inside Net the method Boot hides the Boot class.
        global::Boot.Create("http://127.0.0.1:" + Servers.HttpPort + "/");
    }

    /// <summary>A fresh install booted as the program does: registered, logged in to auth, lobby and data.</summary>
    public static void NewPlayer()
    {
        TestHost.FreshEngine();
        Boot();
        // The match port comes from the lobby's login answer, so this waits for the lobby as well
        // as for the data server's registration request.
        Assert.True(EngineHost.RunUntil(() => Player.Instance.GetState() == PlayerState.AvatarRegister && MatchServer.Instance.Port == Servers.MatchPort));
    }

    /// <summary>A new player on the register screen, offered three looks by the lobby.</summary>
    public static void Register()
    {
        NewPlayer();
        To(MainController.SceneState.Register, () => RegisterController.Instance != null);
        LobbyServer.Instance.CsRetakeRegisterAvatarParts();
        Assert.True(EngineHost.RunUntil(() => RegisterController.Instance.PartSets.Length == 3));
    }

    /// <summary>A new player who then creates an avatar on the register screen and goes to the lobby.</summary>
    public static void NewAvatar()
    {
        Register();
        // A new nine-character name on each call, shorter than the thirteen characters the lobby
        // refuses.
        LobbyServer.Instance.CsCreateAvatar("A" + Guid.NewGuid().ToString("N").Substring(0, 8), RegisterController.Instance.PartSets[0], 0, "Deck");
        Assert.True(EngineHost.RunUntil(() => Player.Instance.IsAvatarReady && SceneManager.GetSceneByName("Lobby").isLoaded));
    }

    public static void To(MainController.SceneState scene, Func<bool> ready)
    {
        // Switches scene and waits for the caller's condition, since the new scene's controller
        // appears only after some frames.
        MainController.Instance.SwitchState(scene);
        Assert.True(EngineHost.RunUntil(ready));
    }

    /// <summary>The stand-in's record of this player's avatar.</summary>
    public static DataService.Avatar Stored
    {
        get { lock (Servers.Lock) return Servers.Get<DataService>().Avatars[Player.Instance.UID]; }
    }

    public static bool Logged(string line)
    {
        lock (EngineHost.Logs) return EngineHost.Logs.Contains(line);
    }

    public static void Close()
    {
        AuthServer.Instance.Close();
        LobbyServer.Instance.Close();
        DataServer.Instance.Close();
    }
}

/// <summary>Account and the lobby and data login against the stand-in.</summary>
public class NetworkTests
{
    [Fact]
    public void ANewPlayerRegistersAndLogsIn()
    {
        Net.NewPlayer();
        AuthService.Account account;
        lock (Net.Servers.Lock)
        {
            account = Net.Servers.Get<AuthService>().Accounts[Player.Instance.Name];
            Assert.Equal(Net.Servers.SessionKeys[account.Uid], Player.Instance.SessionKey);
        }
        Assert.Equal(account.Uid, Player.Instance.UID);
        Assert.DoesNotContain(Player.Instance.Password, account.Verifier + account.Salt);
        Assert.Equal(new[] { 1, 0, 0 }, new[] { Player.Instance.ClientMajorVersion, Player.Instance.ClientMinorVersion, Player.Instance.ClientRevisionVersion });
        Net.Close();
    }

    [Fact]
    public void ANameTheServerDoesNotKnowRegistersAgain()
    {
        TestHost.FreshEngine();
        Player.Instance.SetState(PlayerState.Registered);
        Net.Boot();
        Assert.True(EngineHost.RunUntil(() => Player.Instance.SessionKey != null));
        Assert.Contains("AuthServer: RequestReregister", EngineHost.Logs);
        lock (Net.Servers.Lock) Assert.True(Net.Servers.Get<AuthService>().Accounts.ContainsKey(Player.Instance.Name));
        Net.Close();
    }

    [Fact]
    public void AWrongPasswordDoesNotLogIn()
    {
        Net.NewPlayer();
        string name = Player.Instance.Name, password = Player.Instance.Password, key = Player.Instance.SessionKey;
        Player.Instance.Restart();
        Player.Instance.SetData(name, "wrong" + password);
        AuthServer.Instance.AuthStart();
        Assert.True(EngineHost.RunUntil(() => Net.Logged("AuthServer: cert fail")));
        Assert.Null(Player.Instance.SessionKey);
        lock (Net.Servers.Lock) Assert.Equal(key, Net.Servers.SessionKeys[Net.Servers.Get<AuthService>().Accounts[name].Uid]);

        // the right one on the same connection does
        Player.Instance.SetData(name, password);
        // The connection stays open after a failure, and a second try with the right password gets
        // a new key.
        AuthServer.Instance.AuthStart();
        Assert.True(EngineHost.RunUntil(() => Player.Instance.IsLogin));
        Assert.NotEqual(key, Player.Instance.SessionKey);
        Net.Close();
    }

    [Fact]
    public void MaintenanceInfoRaisesTheAlertThatQuits()
    {
        var auth = Net.Servers.Get<AuthService>();
        // Set on the shared AuthService and cleared in finally, so no other test sees maintenance.
        auth.MaintenanceEnd = "2030/01/02 03:04 UTC";
        try
        {
            TestHost.FreshEngine();
            Net.Boot();
            Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeSelf));
        }
        finally
        {
            auth.MaintenanceEnd = null;
        }
        // The client shows the end in local time in this exact format, space after the colon
        // included; in a UTC+9 zone it reads 2030/01/02 12: 04.
        string end = new DateTime(2030, 1, 2, 3, 4, 0, DateTimeKind.Utc).ToLocalTime().ToString("yyyy/MM/dd HH: mm");
        Assert.Equal(string.Format(ConstPhrase.MaintenanceInfo, end), Alerter.Instance.Message.text);
        Alerter.Instance.OkButton.onClick.Invoke();
        Assert.True(EngineHost.QuitRequested);
        Net.Close();
    }

    /// <summary>The rule the login rests on: both sides of the exchange reach the same key, matcher and cert, and only with the password.</summary>
    [Fact]
    public void ClientAndServerSidesOfTheExchangeAgree()
    {
        var server = new AuthService();
        var srp = server.Srp;
        // The verifier comes from name, password and salt; a and b are the two secrets, A and B
        // their public keys.
        string salt = srp.GenSalt(), verifier = srp.getVerifire("alice", "secret", salt);
        string a = srp.genRndBigNum(), A = srp.getClientPublicKey(a);
        var b = SRP.Big(srp.genRndBigNum());
        string B = server.ServerPublicKey(verifier, b);
        // The server side uses only the verifier and b, never the password.
        string serverKey = server.SessionKey(A, B, verifier, b);

        // The client side needs the password, through the private key made from name, password and
        // salt.
        Func<string, string> clientKey = password => srp.getStrongKey(srp.getSessionKey(A, B, srp.getPrivateKey("alice", password, salt), a));
        string key = clientKey("secret");
        Assert.Equal(serverKey, key);
        string matcher = srp.getMatcher(A, B, "alice", salt, key);
        Assert.Equal(srp.getMatcher(A, B, "alice", salt, serverKey), matcher);
        // The cert, made from A, the matcher and a key, agrees on both sides.
        Assert.Equal(srp.getCert(A, matcher, serverKey), srp.getCert(A, matcher, key));

        string wrong = clientKey("secreT");
        Assert.NotEqual(serverKey, wrong);
        Assert.NotEqual(matcher, srp.getMatcher(A, B, "alice", salt, wrong));
    }

    [Fact]
    public void APlayerWithoutAvatarGetsTheRegisterPartsAndTheServers()
    {
        Net.NewPlayer();
        lock (Net.Servers.Lock) Assert.False(Net.Servers.Get<DataService>().Avatars.ContainsKey(Player.Instance.UID));
        Assert.Contains(AvatarPart.ID(14), AvatarPart.GetRegisterParts());
        Assert.Equal(Net.Servers.BattlePort, BattleServer.Instance.Port);
        Assert.Equal("127.0.0.1", MatchServer.Instance.Address);
        Net.Close();
    }

    [Fact]
    public void APlayerWithAnAvatarGetsItAtLogin()
    {
        Net.NewAvatar();
        string name = Player.Instance.Avatar.Name;
        Net.Close();

        string first = Application.persistentDataPath;
        string second = TestHost.FreshEngine();
        foreach (string file in Directory.GetFiles(first))
        {
            File.Copy(file, Path.Combine(second, Path.GetFileName(file)));
        }
        Net.Boot();
        Assert.True(EngineHost.RunUntil(() => Player.Instance.IsAvatarReady));
        var avatar = Player.Instance.Avatar;
        Assert.Equal(name, avatar.Name);
        Assert.Equal(LobbyService.StartGems, avatar.Gems);
        Assert.True(avatar.SupplyCardDecks.Single().Verified);
        Assert.Equal(24, avatar.Cards.Values.Sum(c => c.Count));
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Player.Instance.NewsNoticeCount, Player.Instance.PresentNoticeCount, Player.Instance.ItemCount });
        Net.Close();
    }

    [Fact]
    public void AWrongSessionKeyIsRefused()
    {
        Net.NewPlayer();
        Net.Close();
        // Marks the player logged in with a spoiled key, then connects lobby and data directly;
        // Negotiation sends the login, and both servers refuse it.
        Player.Instance.LoginSuccess(Player.Instance.UID, "wrong" + Player.Instance.SessionKey);
        LobbyServer.Instance.Connect("127.0.0.1", Net.Servers.LobbyPort);
        DataServer.Instance.Connect("127.0.0.1", Net.Servers.DataPort);
        Assert.True(EngineHost.RunUntil(() => LobbyServer.Instance.Connected && DataServer.Instance.Connected));
        LobbyServer.Instance.Negotiation();
        DataServer.Instance.Negotiation();
        Assert.True(EngineHost.RunUntil(() => Net.Logged("LobbyServer:ScLoginFail") && Net.Logged("DataServer:ScLoginFail")));
        Net.Close();
    }

    [Fact]
    public void LobbyReloginHandsOutTheDataServerAgainAfterALogout()
    {
        Net.NewPlayer();
        DataServer.Instance.CsLogOut();
        LobbyServer.Instance.Close();
        // Zeroing the match port means the wait below can pass only once Relogin sets it again.
        MatchServer.Instance.Port = 0;
        LobbyServer.Instance.Connect();
        var data = Net.Servers.Get<DataService>();
        Assert.True(EngineHost.RunUntil(() => { lock (Net.Servers.Lock) return LobbyServer.Instance.Connected && !data.Online.Contains(Player.Instance.UID); }));
        LobbyServer.Instance.Relogin();
        Assert.True(EngineHost.RunUntil(() => MatchServer.Instance.Port == Net.Servers.MatchPort && DataServer.Instance.Connected));
        // the relogged session is the player's: its keep-alive is answered
        LobbyServer.Instance.CsKeepAlive();
        AuthServer.Instance.CsKeepAlive();
        Assert.True(EngineHost.RunUntil(() => Net.Logged("LobbyServer: Keep Alive") && Net.Logged("AuthServer: Keep Alive")));
        Net.Close();
    }
}
