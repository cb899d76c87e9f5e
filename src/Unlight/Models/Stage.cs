/*
 * Holds stage definitions in one static table keyed by id. `InitData` puts a blank stage under id
 * 0 and then applies each param through `UpdateParam`, which creates or updates the stage in
 * place. `ID` returns the stage for an id and falls back to the id-0 stage for unknown ids.
 * `InitData` must run before `ID`, or the fallback entry does not exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unlight;

namespace Unlight.Models
{
	[Serializable]
	public class Stage : BaseModel
	{
		private int id;
		private int maxTurn;
		private int winCond;
		private int loseCond;
		private int playerNum;
		
		private string name = string.Empty;
		private string abName = string.Empty;
		private string stageImage = string.Empty;
		private string caption = string.Empty;

		private string winCondText = string.Empty;
		private string loseCondText = string.Empty;

		private string tips = string.Empty;

		public Stage(int i)
		{
			this.id = i;
		}
		
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Gets or sets the caption.
		/// </summary>
		/// <value>
		/// The caption.
		/// </value>
		public string Caption
		{
			get { return this.caption; }
			set { this.caption = value; }
		}
		
		#region set
		public string AbName
		{
			get { return this.abName; }
			set { this.abName = value; }
		}

		public string StageImage
		{
			get { return this.stageImage; }
			set { this.stageImage = value; }
		}

		public int MaxTurn
		{
			get { return this.maxTurn; }
			set { this.maxTurn = value; }
		}


		public int WinCond
		{
			get { return this.winCond; }
			set { this.winCond = value; }
		}


		public string WinCondText
		{
			get { return this.winCondText; }
			set { this.winCondText = value; }
		}

		public int LoseCond
		{
			get { return this.loseCond; }
			set { this.loseCond = value; }
		}


		public string LoseCondText
		{
			get { return this.loseCondText; }
			set { this.loseCondText = value; }
		}


		public int PlayerNum
		{
			get { return this.playerNum; }
			set { this.playerNum = value; }
		}
		public string Tips
		{
			get { return this.tips; }
			set { this.tips = value; }
		}
		#endregion		

		/// <summary>
		/// Objects stay in place across updates, so a `Stage` returned by `ID` stays current after
		/// a later `UpdateParam`.
		/// </summary>
		private static Dictionary<int, Stage> __stages = new Dictionary<int, Stage>();


		public static void UpdateParam(StageParam param)
		{
			if (!__stages.ContainsKey(param.id))
				__stages[param.id] = new Stage(param.id);
			// Writes the fields directly, bypassing the property setters.
			__stages[param.id].name = param.name;
			__stages[param.id].caption = param.caption;
			__stages[param.id].abName = param.ab_name;
			__stages[param.id].stageImage = param.stage_image;
			__stages[param.id].maxTurn = param.max_turn;
			__stages[param.id].winCond = param.win_cond;			
			__stages[param.id].winCondText = param.win_cond_text;
			__stages[param.id].loseCond = param.lose_cond;
			__stages[param.id].loseCondText = param.lose_cond_text;
			__stages[param.id].playerNum = param.player_num;
			__stages[param.id].tips = param.tips;
		}
		
		public static void InitData(StageParam[] data)
		{
			// A param with id 0 overwrites this blank fallback.
			__stages[0] = new Stage(0);
			foreach (StageParam param in data)
			{
				UpdateParam(param);
			}
		}
		
		public static Stage ID(int id){
			if (!__stages.ContainsKey(id)) return __stages[0];
			return __stages[id];
		}
	}
}
