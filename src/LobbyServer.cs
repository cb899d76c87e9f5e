/*
 * Lobby connection client, plus a small selector for the battle endpoint. LobbyServer shares the
 * Server base and opens its session with Negotiation or Relogin, then logs in from ScNegoCert. Its
 * Cs methods turn avatar, deck, notice, transition-code, item and card requests into LobbyCommand
 * messages. Its Sc receivers write results into Player and its Avatar, or queue callbacks on
 * whichever controller the result belongs to. It also passes on server addresses: the data server
 * is connected at once, while match and battle addresses are only stored for a later Connect.
 */
using UnityEngine;

using TextColor;
using TextColor.Extensions;
using Unlight;
using Unlight.Models;
using Unlight.Network;         // Command,Host
using System.Linq;

/// <summary>
/// The endpoint is chosen on every read of Instance. A change to Player.Instance.IsTutorial
/// therefore changes which singleton later callers receive.
/// </summary>
public class BattleServerSwitcher
{
    public static IBattleServer Instance
    {
        get
        {
            if (Player.Instance.IsTutorial)
            {
                return TutorialServer.Instance;
            }
            else
            {
                return BattleServer.Instance;
            }
        }
    }
}

public class LobbyServer : Server
{
    private static LobbyServer mInstance;

    protected LobbyCommand command;

    /// <summary>
    /// The same LobbyCommand is assigned to the hidden base field and to this typed field, so
    /// Server's methods and this class share one command builder.
    /// </summary>
    protected LobbyServer()
    {
        serverName = "Lobby";
        base.command = command = new Unlight.Network.LobbyCommand();
        Debug.Log("Create LobbyServer GameObject instance.");


    }

    /// <summary>
    /// Created on first access and shared after that. Connect() reuses the address stored on this
    /// single instance.
    /// </summary>
    public static LobbyServer Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new LobbyServer();
            }

            return mInstance;
        }
    }

    #region data sender

    /// <summary>
    /// The session key is set before the negotiation command is sent without encryption. The
    /// server's answer is handled by ScNegoCert, which sends CsLogin.
    /// </summary>
    public void Negotiation()
    {
        Debug.Log("LobbyServer:Negotiation");
        host.SetSession(Player.Instance.SessionKey);

        host.SendCommandWithoutCrypt(command.CsNegotiation(Player.Instance.UID));
        // to accept NegoCert from LobbyServer
        // used session key.
    }


    /// <summary>
    /// Unlike Negotiation, CsRelogin carries the session key itself along with the uid. The key is
    /// handed to host only after this send, so only the SendCommand calls that follow use it.
    /// </summary>
    public void Relogin()
    {
        Debug.Log("LobbyServer:Relogin");

        host.SendCommandWithoutCrypt(command.CsRelogin(Player.Instance.UID, Player.Instance.SessionKey));
        // to accept NegoCert from LobbyServer

        host.SetSession(Player.Instance.SessionKey);
    }

    /// <summary>
    /// The logout command is handed to host before Close shuts the connection.
    /// </summary>
    public void CsLogOut()
    {
        Debugger.Log();
        host.SendCommand(command.CsLogout());
        this.Close();
    }

    public void CsRetakeRegisterAvatarParts()
    {
        Debug.Log("LobbyServer:CsRetakeRegisterAvatarParts");

        host.SendCommand(command.CsRetakeRegisterAvatarParts());
    }

    public void CsCreateAvatar(string name, string parts, int deckNo, string deckName)
    {
        Debug.Log("LobbyServer:CsCreateAvatar");

        host.SendCommand(command.CsCreateAvatar(name, parts, deckNo, deckName));
    }

    /// <summary>
    /// Reads exactly indices 0 to 23 of cardIDSet. An array shorter than 24 throws
    /// IndexOutOfRangeException before anything is sent, and any entries after index 23 are
    /// ignored.
    /// </summary>
    public void CsUpdateDeck(int deckID, int nextIdxTwo, int nextIdxThree, int[] cardIDSet)
    {
        Debug.Log("LobbyServer:CsUpdateDeck");
        host.SendCommand(command.CsUpdateDeck(deckID, nextIdxTwo, nextIdxThree, cardIDSet[0], cardIDSet[1], cardIDSet[2], cardIDSet[3], cardIDSet[4], cardIDSet[5], cardIDSet[6], cardIDSet[7], cardIDSet[8], cardIDSet[9], cardIDSet[10], cardIDSet[11], cardIDSet[12], cardIDSet[13], cardIDSet[14], cardIDSet[15], cardIDSet[16], cardIDSet[17], cardIDSet[18], cardIDSet[19], cardIDSet[20], cardIDSet[21], cardIDSet[22], cardIDSet[23]));
    }

    public void CsUpdateDeckName(int deckID, string name)
    {
        Debug.Log("LobbyServer:CsUpdateDeckName");
        host.SendCommand(command.CsUpdateDeckName(deckID, name));
    }

    public void CsDeleteDeck(int deckID)
    {
        Debug.Log("LobbyServer:CsDeleteDeck");
        host.SendCommand(command.CsDeleteDeck(deckID));
    }

    /// <summary>
    /// Follows the same 24-slot rule as CsUpdateDeck, but the deck is given by name rather than by
    /// a deck id.
    /// </summary>
    public void CsCreateDeck(string name, int nextIdxTwo, int nextIdxThree, int[] cardIDSet)
    {
        host.SendCommand(command.CsCreateDeck(name, nextIdxTwo, nextIdxThree, cardIDSet[0], cardIDSet[1], cardIDSet[2], cardIDSet[3], cardIDSet[4], cardIDSet[5], cardIDSet[6], cardIDSet[7], cardIDSet[8], cardIDSet[9], cardIDSet[10], cardIDSet[11], cardIDSet[12], cardIDSet[13], cardIDSet[14], cardIDSet[15], cardIDSet[16], cardIDSet[17], cardIDSet[18], cardIDSet[19], cardIDSet[20], cardIDSet[21], cardIDSet[22], cardIDSet[23]));
    }

    public void CsReadNotice(int invID, int selectIndex)
    {
        host.SendCommand(command.CsReadNotice(invID, selectIndex));
    }

    public void CsDeleteNotice(int invID, int selectIndex)
    {
        host.SendCommand(command.CsDeleteNotice(invID, selectIndex));
    }

    public void CsNewTransitionCode(string pass)
    {
        host.SendCommand(command.CsNewTransitionCode(pass));
    }

    public void CsSetTransitionCode(string code)
    {
        host.SendCommand(command.CsSetTransitionCode(code));
    }



    public void CsSaveTrasitionCodeOk(string code)
    {
        host.SendCommand(command.CsSaveTrasitionCodeOk(code));
    }

    public void CsUseItem(int itemInvId)
    {
        host.SendCommand(command.CsUseItem(itemInvId));
    }

    public void CsBuyRealMoneyItem(int itemId)
    {
        host.SendCommand(command.CsBuyRealMoneyItem(itemId));
    }

    public void CsCheckRealMoneyItem(string receipt)
    {
        host.SendCommand(command.CsCheckRealMoneyItem(receipt));
    }

    public void CsCheckRealMoneyItemAny()
    {
        host.SendCommand(command.CsCheckRealMoneyItemAny());
    }

    public void CsKeepAlive()
    {
        host.SendCommand(command.CsKeepAlive());
    }

    public void CsDecompositionCard(int cardInvId)
    {
        host.SendCommand(command.CsDecompositionCard(cardInvId));
    }

    public void CsCompositionCard(int cardId)
    {
        host.SendCommand(command.CsCompositionCard(cardId));
    }

    public void CsChangeAvatarPart(string attachInvIds)
    {
        host.SendCommand(this.command.CsChangeAvatarPart(attachInvIds));
    }

    public void CsSendPromoCode(string code)
    {
        host.SendCommand(this.command.CsSendPromoCode(code));
    }

    #endregion

    #region data receiver

    public void ScNews(string news) { }

    /// <summary>
    /// On success, SuccessCreateAvatar and then a logging lambda are added to
    /// RegisterController.Instance.Commands. On failure, FailedCreateAvatar is added instead. A
    /// multicast delegate calls its targets in the order they were added, so the controller's
    /// handler runs before the log line.
    /// </summary>
    public void ScCreateAvatarSuccess(bool success)
    {
        Debug.Log("LobbyServer:ScCreateAvatarSuccess" + success.ToString());

        if (success)
        {
            // to try select a menu. 
            RegisterController.Instance.Commands += RegisterController.Instance.SuccessCreateAvatar;


            RegisterController.Instance.Commands += () =>
            {
                Debug.Log("LobbyServer:ラムダのテストだべ");
            };
        }
        else
        {
            // is failed. recreate.
            RegisterController.Instance.Commands += RegisterController.Instance.FailedCreateAvatar;
            RegisterController.Instance.Commands += () =>
            {
                Debug.Log("LobbyServer:ラムダのテストだべ" + success.ToString());
            };
        }
    }

    public void ScCheckAvatarName(bool success)
    {
        if (success)
        {
            // enabled nextCreateAvatar dialog.
        }
    }

    public void ScAvataritemInfo(int id, string name, int item_no, int kind, string subKind, string image, int image_frame, string effect_image, string caption, int version) { }

    public void ScFriendList() { }

    public void ScGetPart(int inv_id, int part_id) { }

    public void ScEquipChangeSucc(int id, string unuse_api, int end_at, int status) { }

    /// <summary>
    /// Connects to the data server immediately, and DataServer.Connect stores ip and port on that
    /// singleton. The match and battle receivers below only record their addresses.
    /// </summary>
    public void ScDataServerInfo(string ip, int port)
    {
        Debug.Log("データサーバ");
        DataServer.Instance.Connect(ip, port);
    }

    /// <summary>
    /// Only records where the match server is; nothing connects here. MatchServer.Connect() uses
    /// these values later.
    /// </summary>
    public void ScMatchServerInfo(string ip, int port)
    {
        MatchServer.Instance.Address = ip;
        MatchServer.Instance.Port = port;
    }

    /// <summary>
    /// MatchServer.ScBattleServerInfo writes the same two BattleServer properties, so whichever
    /// message arrives last decides the battle address.
    /// </summary>
    public void ScBattleServerInfo(string ip, int port)
    {
        Debug.Log("LobbyServer:ScBattleServerInfo".Red());
        BattleServer.Instance.Address = ip;
        BattleServer.Instance.Port = port;
    }

    /// <summary>
    /// The server's signature is returned unchanged inside CsLogin. It is sent through SendCommand
    /// with the session key set in Negotiation or Relogin.
    /// </summary>
    public void ScNegoCert(string cryptedSign, string ok)
    {
        // encrypted server randam message.
        Debugger.Log("sign", cryptedSign);
        host.SendCommand(command.CsLogin("yes, ok.", cryptedSign));
    }

    public void ScLoginCert(string msg, string key)
    {
        // response of CsLogin, IN command
        // server contains decrypt.
        Debug.Log("LobbyServer:ScLoginCert:" + msg + ":" + key);
    }

    public void ScReloginOk()
    {
        Debugger.Log();
    }

    public void ScLoginFail()
    {
        Debug.Log("LobbyServer:ScLoginFail");
    }

    /// <summary>
    /// The three part sets are saved on Player before the controller check, so they are kept even
    /// when no RegisterController exists. The queued lambda reads Player.Instance.ResistrationInfo
    /// when it runs, not these parameters, so it shows whatever sets are stored at that moment.
    /// </summary>
    public void ScAvatarRegistrationInfo(string partSet0, string partSet1, string partSet2)
    {
        Debugger.Log(partSet0, partSet1, partSet2);
        Player.Instance.ResistrationInfo = new string[] { partSet0, partSet1, partSet2 };

        if (RegisterController.Instance != null)
        {
            RegisterController.Instance.Commands += () =>
            {
                RegisterController.Instance.SetAvatarImage(Player.Instance.ResistrationInfo);
            };
        }
    }

    public void ScAddCardInventory(int[] invId, int[] cardId)
    {
        Debugger.Log();
    }

    public void ScAddItemInventory(int[] invId, int[] itemId)
    {
        Debugger.Log();
    }

    public void ScUpdateGem(int gem)
    {
        // The gem total reaches the avatar only when MainController runs its Commands.
        // Player.Instance.Avatar must exist by then.
        MainController.Instance.Commands += () =>
        {
            Player.Instance.Avatar.SetGems(gem);
        };
    }

    // 移行コードヨ

    public void ScTransitionCode(string code, string expireTime)
    {
        Debugger.LogRed();

        // The code and its expiry string are passed as received to MainController.TransitionCode
        // through the controller's queue.
        MainController.Instance.Commands += () =>
        {
            MainController.Instance.TransitionCode(code, expireTime);
        };
    }


    public void ScTransitionCodeOk(string pass, string name)
    {
        Debugger.LogRed();
        // The callback is queued only when MainController.Instance tests true. Otherwise the pass
        // and name are dropped; ScTransitionCodeFailed below follows the same rule.
        if (MainController.Instance)
        {
            MainController.Instance.Commands += () =>
            {
                MainController.Instance.TransitionCodeOk(pass, name);
            };
        }
    }

    public void ScTransitionCodeFailed()
    {
        Debugger.LogRed();
        if (MainController.Instance)
        {
            MainController.Instance.Commands += () =>
            {
                MainController.Instance.TransitionCodeFailed();
            };
        }
    }

    /// <summary>
    /// Reconnects with the address and port saved by the last Connect(address, port), or with
    /// values set through Address and Port.
    /// </summary>
    public void Connect()
    {
        this.Connect(this._address, this._port);
    }

    public void Connect(string address, int port)
    {
        Debug.Log("LobbyServer:Connect");

        _address = address;
        _port = port;
        this.host.Init(address, port, this.command);
    }

    public void ScKeepAlive()
    {
        Debug.Log("LobbyServer: Keep Alive");
    }
    #endregion

    #region データ編集

    /// <summary>
    /// Updates the avatar's deck directly, not through a controller queue. The params array gathers
    /// every trailing argument, so a reply carrying 24 card ids arrives as a 24-element cardIds.
    /// </summary>
    public void ScUpdateDeckOk(int deckId, int code, bool verified, int nextIdxTwo, int nextIdxThree, params int[] cardIds)
    {
        Player.Instance.Avatar.UpdateSupplyCardDeck(deckId, verified, nextIdxTwo, nextIdxThree, cardIds);
    }

    public void ScUpdateDeckNameOk(int deckId, string deckName)
    {
        Player.Instance.Avatar.UpdateSupplyCardDeckName(deckId, deckName);
    }

    public void ScCreateDeckOk(int deckId, int code, bool verified, string deckName, int nextIdxTwo, int nextIdxThree, params int[] cardIds)
    {
        Player.Instance.Avatar.AddSupplyCardDeck(deckId, deckName, verified, nextIdxTwo, nextIdxThree, cardIds);
    }

    public void ScDeleteDeckOk(int deckId)
    {
        Player.Instance.Avatar.DeleteSupplyCardDeckComplete(deckId);
    }

    public void ScGetCard(int invId, int cardId)
    {
        Debugger.LogRed(invId, cardId);
        Player.Instance.Avatar.AddCard(invId, cardId);
    }

    /// <summary>
    /// Card.ID turns each id into a Card here, before anything is queued, so the DarkroomController
    /// callback receives finished models. An empty id array gives an empty Card array.
    /// </summary>
    public void ScGetLotCards(int[] cardIdSet)
    {
        Debugger.LogRed(cardIdSet);
        var cards = System.Array.ConvertAll<int, Unlight.Models.Card>(cardIdSet, Unlight.Models.Card.ID);
        DarkroomController.Instance.Commands += () =>
        {
            DarkroomController.Instance.OnPackOpenButton(cards);
        };
    }

    public void ScUseItemSuccess(int itemInvId)
    {
        Debugger.LogRed(itemInvId);
    }

    /// <summary>
    /// The five chaosium totals are written to the avatar at once. Only the DeckEditController
    /// callback waits in its queue, and it receives the same values; ScCompositionResult works the
    /// same way.
    /// </summary>
    public void ScDecompositionResult(int cardId, int cardInvId, int white, int green, int blue, int red, int yellow)
    {
        Player.Instance.Avatar.UpdateChaosium(white, green, blue, red, yellow);
        DeckEditController.Instance.Commands += () =>
        {
            DeckEditController.Instance.DecompositionResult(cardId, cardInvId, white, green, blue, red, yellow);
        };
    }

    public void ScCompositionResult(int cardId, int cardInvId, int white, int green, int blue, int red, int yellow)
    {
        Player.Instance.Avatar.UpdateChaosium(white, green, blue, red, yellow);
        DeckEditController.Instance.Commands += () =>
        {
            DeckEditController.Instance.CompositionResult(cardId, cardInvId, white, green, blue, red, yellow);
        };
    }

    /// <summary>
    /// Notices are applied only once Player reports the avatar ready; otherwise the message is
    /// dropped. The two delegates are queued in this order so that UpdateNotice runs after
    /// SetNotices has stored the new data.
    /// </summary>
    public void ScUpdateNoticeData(int[] noticeInvId, int[] noticeId, int[] noticeReaded, string noticeExpireDate)
    {
        if (Player.Instance.IsAvatarReady)
        {
            MainController.Instance.Commands += () =>
            {
                Player.Instance.SetNotices(noticeInvId, noticeId, noticeReaded, noticeExpireDate);
            };

            MainController.Instance.Commands += () =>
            {
                Player.Instance.Avatar.UpdateNotice();
            };
        }
    }

    public void ScUpdateAchievementData(int[] achivementInvId, int[] achivementId)
    {
        Debugger.LogAlert();
    }

    public void ScChangeAvatarPartSucc(int[] equipedInvIds)
    {
        Debugger.LogAlert();
        // Both steps go through AvatarClosetController.Instance.Commands with the model update
        // first, so ChangeAvatarPartSucc runs after the avatar's part inventory holds the new
        // equipped ids.
        AvatarClosetController.Instance.Commands += () =>
        {
            Player.Instance.Avatar.UpdateAvatarPartsInventores(equipedInvIds);
        };

        AvatarClosetController.Instance.Commands += () =>
        {
            AvatarClosetController.Instance.ChangeAvatarPartSucc(equipedInvIds);
        };
    }

    #endregion

}
