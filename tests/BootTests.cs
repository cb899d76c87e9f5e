using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unlight.Models;
using Xunit;

/// <summary>
/// The boot through the example's Boot and SceneTable against the server stand-in.
/// </summary>
public class BootTests
{
    static string Url
    {
        get { return "http://127.0.0.1:" + TestHost.Servers.HttpPort + "/"; }
    }

    /// <summary>A new player has no avatar yet, so the data server asks for its registration.</summary>
    static bool AtTitle()
    {
        // All three must hold together, so a Title state reached before the scene loads or before
        // the data server's answer does not count yet.
        return MainController.Instance.State == MainController.SceneState.Title
            && SceneManager.GetSceneByName("Title").isLoaded
            && Player.Instance.GetState() == PlayerState.AvatarRegister;
    }

    static void BootToTitle(string url)
    {
        Boot.Create(url);
        Assert.True(EngineHost.RunUntil(AtTitle));
        // Any error logged on the way fails the test even when the title is reached.
        Assert.Empty(EngineHost.Errors);
    }

    static void CloseServers()
    {
        AuthServer.Instance.Close();
        LobbyServer.Instance.Close();
        DataServer.Instance.Close();
    }

    static void PressOk(string message)
    {
        // The alert must be showing with exactly this text before OK is pressed, so a different
        // alert fails the test instead of being dismissed.
        Assert.True(Alerter.Instance.Panel.activeInHierarchy);
        Assert.Equal(message, Alerter.Instance.Message.text);
        Alerter.Instance.OkButton.onClick.Invoke();
    }

    [Fact]
    public void NewPlayerThenReturningPlayerBootToTitle()
    {
        string first = TestHost.FreshEngine();
        BootToTitle(Url);
        // the bundles reached their managers
        Assert.NotNull(SpriteManager.Instance.GetSprite("001"));
        Assert.Contains("NetWork:wait start regist", EngineHost.Logs);
        string name = Player.Instance.Name;
        CloseServers();

        // the next start reads the same credentials and logs in without registering
        string second = TestHost.FreshEngine();
        // Only the credentials file is carried over, and before booting, so the second engine logs
        // in under the first player's name.
        File.Copy(Path.Combine(first, "ulcod.data"), Path.Combine(second, "ulcod.data"));
        BootToTitle(Url);
        Assert.Equal(name, Player.Instance.Name);
        Assert.Contains("NetWork:wait start auth", EngineHost.Logs);
        Assert.DoesNotContain("NetWork:wait start regist", EngineHost.Logs);
        CloseServers();
    }

    [Theory]
    [InlineData("config_maintenance.xml", "ただいまメンテナンス中です。終了までお待ちください")]
    [InlineData("no_such_config.xml", null)]
    public void ServerNotOpenAlertsThenQuits(string xml, string message)
    {
        TestHost.FreshEngine();
        // The second argument names the config file to fetch; a name the server lacks gets a 404,
        // and the client then shows ConstPhrase.NetworkNonConnect, hence the fallback below.
        Boot.Create(Url, xml);
        Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeInHierarchy));
        Assert.False(EngineHost.QuitRequested);
        PressOk(message ?? ConstPhrase.NetworkNonConnect);
        Assert.True(EngineHost.QuitRequested);
        Assert.False(AuthServer.Instance.Connected);
    }

    [Fact]
    public void ErrorCodesGoBackToTitleOrQuit()
    {
        TestHost.FreshEngine();
        BootToTitle(Url);

        // a deck error: its message, then a new login and the title again
        MainController.Instance.ErrorNo(7);
        // For error 7 the alert comes first; OK loads the Restart scene, which logs in anew and
        // reaches the title again.
        PressOk(ErrorMessages.Get(7));
        Assert.True(SceneManager.GetSceneByName("Restart").isLoaded);
        Assert.True(EngineHost.RunUntil(AtTitle));

        // a double login: every socket closes and OK quits
        MainController.Instance.ErrorNo(14);
        // For error 14 the lobby socket is already closed before OK is pressed, and OK then quits
        // instead of restarting.
        Assert.False(LobbyServer.Instance.Connected);
        PressOk(ErrorMessages.Get(14));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void HeartbeatsRunAndALongPauseRestarts()
    {
        TestHost.FreshEngine();
        BootToTitle(Url);
        // One step of 61 engine seconds; the test then waits until both the auth and the lobby
        // keep-alive answers are logged.
        EngineHost.Step(61f);
        Assert.True(EngineHost.RunUntil(() => EngineHost.Logs.Contains("AuthServer: Keep Alive") && EngineHost.Logs.Contains("LobbyServer: Keep Alive")));

        // Setting the private AppSleepTimeOut to -1 makes any pause count as too long, so pausing
        // and resuming at once raises the disconnect alert, whose OK restarts to the title.
        typeof(MainController).GetField("AppSleepTimeOut", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(MainController.Instance, -1f);
        EngineHost.Pause(true);
        EngineHost.Pause(false);
        PressOk(ConstPhrase.NetworkDisconnect);
        Assert.True(SceneManager.GetSceneByName("Restart").isLoaded);
        Assert.True(EngineHost.RunUntil(AtTitle));
        CloseServers();
    }

    [Fact]
    public void LosingTheAuthServerAlertsThenQuits()
    {
        var servers = new GameServer.StandIn();
        servers.Start();
        try
        {
            TestHost.FreshEngine();
            BootToTitle("http://127.0.0.1:" + servers.HttpPort + "/");
            servers.Services["auth"].Stop();
            Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeInHierarchy));
            PressOk(ConstPhrase.NetworkDisconnect);
            Assert.True(EngineHost.QuitRequested);
        }
        finally
        {
            servers.Stop();
        }
    }

    /// <summary>The pack list, under a www root.</summary>
    static readonly string PackList = Path.Combine("1_00", "Android", "AssetBundles", "AssetBundleHashs.txt");

    /// <summary>The stand-in serving a copy of its files whose pack list holds these lines, or none at all.</summary>
    static GameServer.StandIn ServersWithPackList(string[] lines)
    {
        string from = TestHost.Servers.WwwRoot;
        string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(root, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        string list = Path.Combine(root, PackList);
        File.Delete(list);
        if (lines != null) File.WriteAllLines(list, lines);
        var servers = new GameServer.StandIn(root);
        servers.Start();
        return servers;
    }

    [Fact]
    public void APackListThatCannotBeHadAlertsThenQuits()
    {
        var servers = ServersWithPackList(null);
        try
        {
            TestHost.FreshEngine();
            Boot.Create("http://127.0.0.1:" + servers.HttpPort + "/");
            Assert.True(EngineHost.RunUntil(() => Alerter.Instance.Panel.activeInHierarchy));
            PressOk(ConstPhrase.NetworkNonConnect);
            Assert.True(EngineHost.QuitRequested);
            Assert.False(AuthServer.Instance.Connected);
        }
        finally
        {
            servers.Stop();
        }
    }

    [Fact]
    public void ASpriteBundleThatFailsLeavesTheOthersOfItsGroupLoaded()
    {
        // eight sprite bundles make one group; the last is not on the server
        var lines = File.ReadAllLines(Path.Combine(TestHost.Servers.WwwRoot, PackList)).ToList();
        string icons = lines.First(l => l.StartsWith("chara/"));
        // The first chara/ line, six copies of it and the missing one make eight chara/ entries;
        // only the last has no file to download.
        lines.AddRange(Enumerable.Repeat(icons, 6));
        lines.Add("chara/missing,00000000000000000000000000000001");
        var servers = ServersWithPackList(lines.ToArray());
        try
        {
            TestHost.FreshEngine();
            BootToTitle("http://127.0.0.1:" + servers.HttpPort + "/");
            // A sprite from the group's loaded bundles still resolves, and the boot reaches the
            // title with no error logged.
            Assert.NotNull(SpriteManager.Instance.GetSprite("001"));
            CloseServers();
        }
        finally
        {
            servers.Stop();
        }
    }
}
