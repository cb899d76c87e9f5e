/*
 * Client for the match server, kept as a lazily created singleton on the Server base. After
 * Negotiation, ScNegoCert sends the login and asks for stage info if MatchController has none.
 * ScLoginCert then marks the login as done, which IsLogin exposes. CsMatchStart requests a match.
 * Replies such as ScStageInfo, ScMatchOk and ScBattleServerInfo are passed on to MatchController
 * or BattleServer.
 */
using UnityEngine;

using TextColor;
using TextColor.Extensions;
using Unlight;

using Unlight.Models;           // model.Player
using Unlight.Network;          // Command,Host

public class MatchServer : Server
{
    private static MatchServer mInstance;

    protected MatchCommand command;

    /// <summary>
    /// Starts false. Within this class, only ScLoginCert writes it, and it sets it to true.
    /// </summary>
    private bool isLogin = false;
    /// <summary>
    /// ログインが完了しているかを取得する
    /// </summary>
    /// <value>The is login.</value>
    public bool IsLogin
    {
        get { return isLogin; }
    }

    protected MatchServer()
    {
        serverName = "Match";
        // The typed field is set first and then copied into the hidden base field, so both refer
        // to the same MatchCommand.
        command = new Unlight.Network.MatchCommand();
        base.command = command;

        Debug.Log("Create MatchServer GameObject instance.");
    }

    public static MatchServer Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new MatchServer();
            }

            return mInstance;
        }
    }

    #region data sender
    public void Negotiation()
    {
        host.SetSession(Player.Instance.SessionKey);
        host.SendCommandWithoutCrypt(command.CsNegotiation(Player.Instance.UID));
        // to accept NegoCert from LoginServer;
    }

    public void CsMatchStart(int matchType, int supplyDeckId)
    {
        host.SendCommand(command.CsMatchStart(matchType, supplyDeckId));
    }

    /// <summary>
    /// Unlike the logout methods on the lobby and data servers, this sends the command without
    /// closing the connection.
    /// </summary>
    public void CsLogout()
    {
        host.SendCommand(command.CsLogout());
    }

    public void CsKeepAlive()
    {
        host.SendCommand(command.CsKeepAlive());
    }
    #endregion

    #region data receiver

    public void ScNegoCert(string cryptedSign, string ok)
    {
        // to accept Login from LoginServer
        host.SendCommand(command.CsLogin("yes, ok.", cryptedSign));

        // Stage info is requested only when MatchController has none yet. ScStageInfo passes the
        // three stage ids to MatchController.SetStageInfo.
        if (!MatchController.Instance.HasStageInfo())
        {
            this.host.SendCommand(this.command.CsGetStageInfo());
        }
    }

    public void ScLoginCert(string msg, string key)
    {
        // response of CsLogin, IN command
        // server contains decrypt.
        Debugger.Log(msg, key);
        this.isLogin = true;
    }

    public void ScLoginFail()
    {
        Debug.Log("MatchServer:ScLoginFail");
    }

    /// <summary>
    /// The parameter named host hides the host field inside this method. The method only writes
    /// BattleServer's Address and Port.
    /// </summary>
    public void ScBattleServerInfo(string host, int port)
    {
        Debug.Log("MatchServer:ScBattleServerInfo".Red());
        BattleServer.Instance.Address = host;
        BattleServer.Instance.Port = port;
    }

    public void ScStageInfo(int rankMatchStageId, int casualMatchStageId, int eventMatchStageId)
    {
        MatchController.Instance.SetStageInfo(rankMatchStageId, casualMatchStageId, eventMatchStageId);
    }

    public void ScMatchOk(int matchRoomId)
    {
        Debugger.LogRed();
        MatchController.Instance.ScMatchOk(matchRoomId);
    }

    public void ScRentoryInfo(string host, int port, int matchRoomId, int[] avatarIds)
    {
        Debugger.LogAlert();
    }

    public void ScOtherAvatarInfo(int id, string name, int level, string partsSet)
    {
        MainController.Instance.Commands += () =>
        {
            OtherAvatar.UpdateParam(id, name, level, this.string2intArray(partsSet),false);
        };
    }



    public void Connect()
    {
        this.Connect(this._address, this._port);
    }

    /// <summary>
    /// Unlike the other Connect(address, port) methods, this one does not store address and port.
    /// Address, Port and Connect() keep the values set elsewhere, for example by
    /// LobbyServer.ScMatchServerInfo.
    /// </summary>
    public void Connect(string address, int port)
    {
        Debugger.Log();
        this.host.Init(address, port, this.command);
    }

    public void ScKeepAlive()
    {
        Debug.Log("MatchServer: Keep Alive");
    }

    #endregion

}
