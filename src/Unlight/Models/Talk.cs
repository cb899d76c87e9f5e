/*
 * Holds character dialogue lines in a static table by talk id, and groups them per character in
 * `TalkKindSet` objects. `InitData` creates the id-0 fallbacks in both tables and then feeds each
 * param to `UpdateParam`. `UpdateParam` stores the talk, parses its '|' args into a `TalkArgs`
 * according to its kind, and adds it to its character's set unless the character id is 0. `ID` and
 * `GetKindSet` fall back to entry 0 and return null only if that is missing too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unlight;


namespace Unlight.Models
{
	[Serializable]
	public class Talk : BaseModel
	{
		/// <summary>
		/// ID
		/// </summary>         
		private int id;
		/// <summary>
		/// 会話をしゃべるキャラのid
		/// チュートリアルで固定された会話をしゃべる場合は０
		/// </summary>         
		private int characterID;
		/// <summary>
		/// 会話の内容
		/// </summary>      
		private string content = string.Empty;
		/// <summary>
		/// 会話の種類
		/// </summary>   
		private int kind;
		/// <summary>
		/// 追加情報（'|'区切り、会話の種類によって意味が変わる）
		/// </summary> 
		private string args = string.Empty;

		private TalkArgs talkArgs ;

		public Talk()
		{

		}

		public int CharacterID
		{
			get { return this.characterID; }
		}

		public string Content
		{
			get { return this.content; }
		}

		public int Kind
		{
			get { return this.kind; }
		}

		public TalkArgs TalkArgs
		{
			get { return this.talkArgs; }
		}

		/// <summary>
		/// Fills this object and returns it for chaining, without adding it to the static table;
		/// `kind` is set before `CreateTalkArgs` because the parsing reads it.
		/// </summary>
		public Talk SetTalk(int _id, string _content, int _kind, string _args)
		{
			this.id = _id;
			this.content = _content;
			this.kind = _kind;
			this.args = _args;
			CreateTalkArgs(_args);
			return this;
		}

		private static Dictionary<int, Talk> __talks = new Dictionary<int, Talk>();
		private static Dictionary<int, TalkKindSet> __talksKindSet = new Dictionary<int, TalkKindSet>();
		/// <summary>
		/// Returns null before `InitData` has run.
		/// </summary>
		public static Talk ID(int id)
		{
			if (__talks.ContainsKey(id)) return __talks[id];
			//存在しなかったらIDが0のを返す
			if (__talks.ContainsKey(0)) return __talks[0];
			//あるIDが0のが破壊されているとか、存在しないことがあったら、nullを返す
			return null;
		}

		/// <summary>
		/// TalkKindSetを取得する
		/// idがなければIDが0のものを返す
		/// IDが0のものもなければnullを返す
		/// </summary>
		/// <param name="id">キャラクターID</param>
		public static TalkKindSet GetKindSet(int id)
		{
			if (__talksKindSet.ContainsKey(id)) return __talksKindSet[id];
			if (__talksKindSet.ContainsKey(0)) return __talksKindSet[0];
			return null;
		}

		//種類によって条件を記入する
		public void CreateTalkArgs(string args)
		{
			// Every non-empty piece overwrites talkArgs, so only the last usable piece is kept; an
			// update that gives none leaves no args of the previous kind behind.
			this.talkArgs = null;
			// Example: kind AfterGetCard with args "3|5" keeps only the last piece, giving
			// `GotCardID` 5 and -1 everywhere else; a piece that is not an integer makes
			// `int.Parse` throw `FormatException`.
			string[] split = args.Split('|');
			for(int i = 0; i < split.Length; i++){
				if (split[i] != string.Empty)
				{
				    // Each kind fills one slot of TalkArgs and leaves the rest at -1; kinds with
				    // no case leave talkArgs null.
				    switch (kind){
					
					// Slot mapping by kind: EndGame sets `TableCardID`, AfterGetCard `GotCardID`,
					// AfterDrawCard `DamageNum`, AfterChangeHp `AttackNum`, AfterGetDamageSp
					// `ResultType`, MakeLongturn `DefeatID`, and ApplyBuff `BuffID`.
					case ((int)TalkKind.EndGame):
						this.talkArgs = new TalkArgs(int.Parse(split[i]), -1, -1, -1, -1, -1, -1);
						break;
					case ((int)TalkKind.AfterGetCard):
						this.talkArgs = new TalkArgs(-1, int.Parse(split[i]), -1, -1, -1, -1, -1);
						break;
					case ((int)TalkKind.AfterDrawCard):
						this.talkArgs = new TalkArgs(-1, -1, int.Parse(split[i]), -1, -1, -1, -1);
						break;
					case ((int)TalkKind.AfterChangeHp):
						this.talkArgs = new TalkArgs(-1, -1, -1, int.Parse(split[i]), -1, -1, -1);
						break;
						
					// AfterAction, BeforeDestroySoul and BeforeAction carry no parsed args, so
					// `talkArgs` stays null for them.
					case ((int)TalkKind.AfterAction):
						break;
					case ((int)TalkKind.AfterGetDamageSp):
						this.talkArgs = new TalkArgs(-1, -1, -1, -1, int.Parse(split[i]), -1, -1);
						break;
					
					case ((int)TalkKind.BeforeDestroySoul):
						break;
					case ((int)TalkKind.MakeLongturn):						
						this.talkArgs = new TalkArgs(-1, -1, -1, -1, -1, int.Parse(split[i]), -1);
						break;
					case ((int)TalkKind.ApplyBuff):
						this.talkArgs = new TalkArgs(-1, -1, -1, -1, -1, -1, int.Parse(split[i]));
						break;
						
					case ((int)TalkKind.BeforeAction):
						break;
					default:
						break;
					}
				}
			}
		}

		/// <summary>
		/// 最初だけ：Master読み込み
		/// </summary>
		/// <param name="data"></param>
		public static void InitData(TalkParam[] data)
		{
			Debugger.LogBlue("InitData:", data);
			__talks[0] = new Talk();
			// Gives `GetKindSet` its fallback for characters without dialogue.
			__talksKindSet[0] = new TalkKindSet(0);
			foreach (TalkParam param in data)
			{
				UpdateParam(param);
			}
		}

		/// <summary>
		/// AssetBundle
		/// </summary>
		/// <param name="param"></param>
		public static void UpdateParam(TalkParam param)
		{
			// An existing talk is updated in place, so references in a `TalkKindSet` stay the same
			// object.
			if (!__talks.ContainsKey(param.id)) __talks[param.id] = new Talk();
			__talks[param.id].id = param.id;
			__talks[param.id].characterID = param.character_id;
			__talks[param.id].content = param.content;
			// Must be set before `CreateTalkArgs`, which picks the slot from `kind`.
			__talks[param.id].kind = param.kind;
			__talks[param.id].CreateTalkArgs(param.args);
			// A set is created even for character 0, but talks with character id 0 are never added
			// to any set.
			if (!__talksKindSet.ContainsKey(param.character_id)) __talksKindSet[param.character_id] = new TalkKindSet(param.character_id);
			if (param.character_id != 0)
				__talksKindSet[param.character_id].SetTalk(__talks[param.id]);
		}
	}

	/// <summary>
	/// Holds the one parsed value of a talk; every slot its kind does not use is -1.
	/// </summary>
	public class TalkArgs
	{
		private int tableCardID;
		private int gotCardID;
		private int damageNum;
		private int attackNum;
		private int resultType;
		private int defeatID;
		private int buffID;
		
		public TalkArgs(int tableCard, int gotCard, int damage, int attack, int result, int defeat, int buff)
		{
			this.tableCardID = tableCard;
			this.gotCardID = gotCard;
			this.damageNum = damage;
			this.attackNum = attack;
			this.resultType = result;
			this.defeatID = defeat;
			this.buffID = buff;
		}

		public int TableCardID
		{ 
			get { return this.tableCardID; }
		}
		public int GotCardID
		{ 
			get { return this.gotCardID; }
		}
		public int DamageNum
		{
			get { return this.damageNum; }
		}
		public int AttackNum
		{
			get { return this.attackNum; }
		}
		public int ResultType
		{ 
			get { return this.resultType; }
		}
		public int DefeatID
		{ 
			get { return this.defeatID; }
		}
		public int BuffID
		{ 
			get { return this.buffID; }
		}
	}
}
