/*
 * Client endpoint for the data server, kept as a lazily created singleton on top of the shared
 * Server base. Cs methods build a request with the DataCommand object and pass it to host. Sc
 * methods receive the server's replies and pushes, and they write into Player, AvatarPart or
 * OtherAvatar. The login runs in a fixed order: Negotiation installs the session key and sends the
 * uid, ScNegoCert answers with CsLogin carrying the returned signature, and ScLoginCert or
 * ScLoginFail reports the result. Some receivers change models at once, while others queue work on
 * MainController.Instance.Commands.
 */
using UnityEngine;

using TextColor;
using Unlight;
using Unlight.Network;         // Command,Host

using Unlight.Models;           // model.Player

public class DataServer : Server
{
    /// <summary>
    /// Backing field for Instance. It is set on first access and returned unchanged after that.
    /// </summary>
    private static DataServer mInstance;
    /// <summary>
    /// This typed field hides Server.command. The constructor assigns both fields to the same
    /// DataCommand, so base-class methods and this class build commands from one object.
    /// </summary>
    protected DataCommand command;

    /// <summary>
    /// Protected, so other code goes through Instance. The base constructor runs first and has
    /// already created host and registered its close and quit handlers.
    /// </summary>
    protected DataServer()
    {
        serverName = "Data";
        base.command = command = new Unlight.Network.DataCommand();
        Debug.Log("Create Server GameObject instance.");
    }

    /// <summary>
    /// Created on first access with no locking. Every later call returns the same object, so all
    /// callers share its host and its stored address.
    /// </summary>
    public static DataServer Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new DataServer();
            }

            return mInstance;
        }
    }

    #region data sender
    /// <summary>
    /// First step of the handshake. The session key from Player must be on host before this send,
    /// and the server's answer is handled by ScNegoCert.
    /// </summary>
    public void Negotiation()
    {
        host.SetSession(Player.Instance.SessionKey);
        host.SendCommandWithoutCrypt(command.CsNegotiation(Player.Instance.UID));
        // encoded only uid.
        // server is looking session key stored from LobbyServer.
    }

    /// <summary>
    /// Close comes after the logout command is handed to host, so the request is issued before the
    /// connection is shut.
    /// </summary>
    public void CsLogOut()
    {
        Debugger.Log();
        host.SendCommand(command.CsLogout());
        this.Close();
    }

    public void CsCreateAvatarSuccess()
    {
        host.SendCommand(command.CsCreateAvatarSuccess());
    }

    public void getStoryInfo(int id)
    {

    }

    /// <summary>
    /// The reply for this request is handled by ScOtherAvatarInfo, which queues the model update.
    /// </summary>
    public void getOtherAvatarInfo(int id)
    {
        host.SendCommand(command.CsRequestOtherAvatarInfo(id));
    }

    public void CsRequestAvatarInfo()
    {
        host.SendCommand(command.CsRequestAvatarInfo());
    }

    public void CsRequestFriendsInfo()
    {
        host.SendCommand(command.CsRequestFriendsInfo());
    }

    public void CsFriendInvite(string uid)
    {
        this.host.SendCommand(this.command.CsFriendInvite(uid));
    }

    public void CsFindAvatar(string name)
    {
        host.SendCommand(command.CsFindAvatar(name));
    }

    public void CsKeepAlive()
    {
    }
    #endregion

    #region data receiver
    public void ScDataVersionInfo(int ac, int cc, int feat, int dialogue, int story, int quest_log, int avatarItem, int avatarPart, int eventCard, int weaponCard, int equipCard, int quest, int questMap, int questLand, int growthTree)
    {

    }

    /// <summary>
    /// Builds the player's avatar model from the full login snapshot. Arrays are handed over as
    /// they arrive, so matching indices across arrays describe the same item. For example,
    /// partInvId[i], partId[i], partUsed[i] and partEndAt[i] are all fields of part i.
    /// </summary>
    public void ScAvatarInfo(int id, string name, int gems, int chaosiumWhite, int chaosiumGreen, int chaosiumBlue, int chaosiumRed, int chaosiumYellow, int exp, int level, int partNum, int[] partInvId, int[] partId, int[] partUsed, int[] partEndAt, int partMax, int deckMax, int[] deckId, string deckName, string deckVerified, int[] deckCard01Id, int[] deckCard02Id, int[] deckCard03Id, int[] deckCard04Id, int[] deckCard05Id, int[] deckCard06Id, int[] deckCard07Id, int[] deckCard08Id, int[] deckCard09Id, int[] deckCard10Id, int[] deckCard11Id, int[] deckCard12Id, int[] deckCard13Id, int[] deckCard14Id, int[] deckCard15Id, int[] deckCard16Id, int[] deckCard17Id, int[] deckCard18Id, int[] deckCard19Id, int[] deckCard20Id, int[] deckCard21Id, int[] deckCard22Id, int[] deckCard23Id, int[] deckCard24Id, int[] nextIdxTwo, int[] nextIdxThree, int cardMax, int[] cardInvId, int[] cardInvCcId, int[] noticeInvId, int[] noticeId, int[] noticeReaded, string noticeExpireDate, int[] itemInvId, int[] itemId, int[] clCharaId, int[] clLevel, int[] clPoint, int[] achivementInvId, int[] achivementId)
    {
        Debug.Log("DataServer:");

        // Every value is gathered into one AvatarParam first, so the Avatar is built only after
        // all the arrays below have been attached.
        var param = new AvatarParam();

        param.id = id;
        param.name = name;

        param.gems = gems;

        param.chaosiumWhite = chaosiumWhite;
        param.chaosiumGreen = chaosiumGreen;
        param.chaosiumBlue = chaosiumBlue;
        param.chaosiumRed = chaosiumRed;
        param.chaosiumYellow = chaosiumYellow;
        param.exp = exp;
        param.level = level;
        param.partNum = partNum;

        // attention! inv
        param.partInvIdSet = partInvId;

        // attention! id
        param.partIdSet = partId;
        
        
        param.partUsedSet = partUsed;
        param.partEndAtSet = partEndAt;

        // deck

        param.deckInvMax = deckMax;

        // The deck ids arrive as an array, but the deck names and verified flags each arrive as a
        // single string. All three are passed on unsplit.
        param.deckIdSet = deckId;
        param.deckNameSet = deckName;
        param.deckVerifiedSet = deckVerified;

        // There are twenty-four slot arrays, matching the twenty-four card ids that
        // LobbyServer.CsUpdateDeck and CsCreateDeck send for each deck. Under the index rule
        // above, deckCard01Id[d] is the first slot of deck d.
        param.deckCard1IdSet = deckCard01Id;
        param.deckCard2IdSet = deckCard02Id;
        param.deckCard3IdSet = deckCard03Id;
        param.deckCard4IdSet = deckCard04Id;
        param.deckCard5IdSet = deckCard05Id;
        param.deckCard6IdSet = deckCard06Id;
        param.deckCard7IdSet = deckCard07Id;
        param.deckCard8IdSet = deckCard08Id;
        param.deckCard9IdSet = deckCard09Id;
        param.deckCard10IdSet = deckCard10Id;
        param.deckCard11IdSet = deckCard11Id;
        param.deckCard12IdSet = deckCard12Id;
        param.deckCard13IdSet = deckCard13Id;
        param.deckCard14IdSet = deckCard14Id;
        param.deckCard15IdSet = deckCard15Id;
        param.deckCard16IdSet = deckCard16Id;
        param.deckCard17IdSet = deckCard17Id;
        param.deckCard18IdSet = deckCard18Id;
        param.deckCard19IdSet = deckCard19Id;
        param.deckCard20IdSet = deckCard20Id;
        param.deckCard21IdSet = deckCard21Id;
        param.deckCard22IdSet = deckCard22Id;
        param.deckCard23IdSet = deckCard23Id;
        param.deckCard24IdSet = deckCard24Id;

        // These are passed through unchanged. They are the same pair of values that LobbyServer
        // sends with deck creation and deck updates.
        param.nextIdxTwoSet = nextIdxTwo;
        param.nextIdxThreeSet = nextIdxThree;

        param.cardInvIdSet = cardInvId;
        param.cardInvCcIdSet = cardInvCcId;

        // CL
        param.clCharaIDSet = clCharaId;
        param.clLevelSet = clLevel;
        param.clPointSet = clPoint;


        // update model.
        Player.Instance.Avatar = new Unlight.Models.Avatar(param);
        // Avatar is assigned before the state change, so anything reacting to AvatarReady can
        // already read Player.Instance.Avatar. LobbyServer.ScUpdateNoticeData checks
        // Player.Instance.IsAvatarReady before it touches notices.
        Player.Instance.SetState(PlayerState.AvatarReady);

        Debugger.LogRed(noticeInvId);
        // Notices and items are stored after the state change. Like the avatar, they are written
        // directly here rather than through a controller queue.
        Player.Instance.SetNotices(noticeInvId, noticeId, noticeReaded, noticeExpireDate);
        Player.Instance.SetItemns(itemInvId, itemId);
    }

    public void ScAchievementInfo(string achievements, string achievementsState, string achievementsProgress, string achievementsEndAt, string achievementCode)
    {
    }

    public void ScRegisterInfo(string parts)
    {

        // parts is a comma-separated id list, for example "3,7,12" becomes {3,7,12}. An empty or
        // null string gives an empty array (see string2intArray).
        AvatarPart.SetRegisterParts(this.string2intArray(parts));

        // The state moves to AvatarRegister only after the register parts are stored, so anything
        // reacting to that state finds the parts in place.
        Player.Instance.SetState(PlayerState.AvatarRegister);

    }

    public void ScOtherAvatarInfo(int id, string name, int level, string partsSet)
    {
        // The update is added to MainController.Instance.Commands instead of running inside this
        // receiver. partsSet is parsed only when that delegate runs, so a malformed id list throws
        // at that point, not here.
        MainController.Instance.Commands += () =>
        {
            OtherAvatar.UpdateParam(id, name, level, this.string2intArray(partsSet), false);
        };
    }

    public void ScStoryInfo(int id, int bookType, string title, string content, string image, string age_no, int version)
    {

    }

    public void ScFriendListInfo(string ids, string avIds, string stSet, string uidSet)
    {

    }

    public void ScExistPlayerInfo(string uid, int id, int avId)
    {

    }

    public void ScChannelListInfo(string id, string name, string rule, string max, string host, string port, string duel_host, string duel_port,
        string chat_host, string chat_port, string watch_host, string watch_port, string state, string caption, string count, string penalty_type,
        string cost_limit_min, string cost_limit_max, string watch_mode)
    {

    }

    public void ScUpdateRank(int type, int rank, int point)
    {

    }

    public void ScUpdateTotalDuelRankingList(int start, string name_list)
    {

    }

    public void ScUpdateWeeklyDuelRankingList(int start, string name_list)
    {

    }

    public void ScUpdateTotalQuestRankingList(int start, string name_list)
    {

    }

    public void ScUpdateWeeklyQuestRankingList(int start, string name_list)
    {

    }

    public void ScUpdateTotalCharaVoteRankingList(int start, string name_list)
    {

    }

    public void ScUpdateTotalEventRankingList(int start, string name_list)
    {

    }

    public void ScAchievementClear(int achiID, int itemType, int itemID, int itemNum, int cType)
    {

    }

    public void ScAddNewAchievement(int invId, int achiId)
    {

    }

    public void ScDeleteAchievement(int invId, int achiId)
    {

    }

    public void ScUpdateAchievementInfo(int invId, int achiId, int state)
    {

    }

    public void ScResultAvatarsList(string ids)
    {
        if (ids != string.Empty)
        {
        }
    }

    /// <summary>
    /// Answers Negotiation. The server's signature goes back unchanged inside CsLogin through the
    /// normal SendCommand path, which uses the session key set in Negotiation.
    /// </summary>
    public void ScNegoCert(string cryptedSign, string ok)
    {
        Debugger.LogYellow("negotiated");
        this.host.SendCommand(command.CsLogin("yes, ok.", cryptedSign));
        // to accept Login from LoginServer

    }

    public void ScLoginCert(string msg, string key)
    {
        // response of CsLogin, IN command
        // server contains decrypt.
        Debug.Log("DataServer:ScLoginCert:" + msg + ":" + key);
    }

    public void ScLoginFail()
    {
        Debug.Log("DataServer:ScLoginFail");
    }

    /// <summary>
    /// Address and port are stored before host is initialised, so Address, Port and a later
    /// Server.Connect() point at this data server. LobbyServer.ScDataServerInfo calls this as soon
    /// as the lobby reports the address.
    /// </summary>
    public void Connect(string address, int port)
    {
        Debug.Log("DataServer:Connect");
        _address = address;
        _port = port;
        this.host.Init(address, port, this.command);
    }

    public void ScKeepAlive()
    {
        Debug.Log("DataServer: Keep Alive");

    }

    #endregion

}
