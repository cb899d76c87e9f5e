/*
 * Encodes client requests to the data server, with one CS code per Cs method passed to
 * Command.Build. It also registers ScHandlers against DataServer, so each reply reaches the
 * handler at its position in that array.
 */
namespace Unlight.Network {
	/// <summary>
	/// Commands of the data server: login, avatar info, other avatars, friends. Replies call the
	/// DataServer method of the same name.
	/// </summary>
	public class DataCommand : Command {
		public static readonly string[] ScHandlers = {
			"ScDataVersionInfo", "ScAvatarInfo", "ScAchievementInfo", "ScRegisterInfo", "ScOtherAvatarInfo", "ScStoryInfo",
			"ScFriendListInfo", "ScExistPlayerInfo", "ScChannelListInfo", "ScUpdateRank", "ScUpdateTotalDuelRankingList",
			"ScUpdateWeeklyDuelRankingList", "ScUpdateTotalQuestRankingList", "ScUpdateWeeklyQuestRankingList",
			"ScUpdateTotalCharaVoteRankingList", "ScUpdateTotalEventRankingList", "ScAchievementClear", "ScAddNewAchievement",
			"ScDeleteAchievement", "ScUpdateAchievementInfo", "ScResultAvatarsList", "ScNegoCert", "ScLoginCert", "ScLoginFail",
			"ScKeepAlive", "ScErrorNo"
		};

		public DataCommand () {
			// The lambda defers reading DataServer.Instance until Command invokes it.
			Register (() => DataServer.Instance, ScHandlers);
		}

		/// <summary>
		/// Negotiation, login and logout are built the same way as in the other commands.
		/// </summary>
		public byte[] CsNegotiation (int uid) { return Build (CS.NEGOTIATION, uid); }
		public byte[] CsLogin (string ok, string cryptedSign) { return Build (CS.LOGIN, ok, cryptedSign); }
		public byte[] CsLogout () { return Build (CS.LOGOUT); }
		public byte[] CsCreateAvatarSuccess () { return Build (CS.CREATE_AVATAR_SUCCESS); }
		/// <summary>
		/// Another avatar is requested by its int id, while the player's own info needs no
		/// argument.
		/// </summary>
		public byte[] CsRequestOtherAvatarInfo (int id) { return Build (CS.REQUEST_OTHER_AVATAR_INFO, id); }
		public byte[] CsRequestAvatarInfo () { return Build (CS.REQUEST_AVATAR_INFO); }
		public byte[] CsRequestFriendsInfo () { return Build (CS.REQUEST_FRIENDS_INFO); }
		/// <summary>
		/// A friend invite takes the user id as a string, unlike the int ids in the other requests.
		/// </summary>
		public byte[] CsFriendInvite (string uid) { return Build (CS.FRIEND_INVITE, uid); }
		public byte[] CsFindAvatar (string name) { return Build (CS.FIND_AVATAR, name); }
	}
}
