/*
	AvatarPartクラス
	アバターのパーツを表すクラスです。
*/

using System;
using System.Collections.Generic;
using Unlight;
using UnityEngine;

namespace Unlight.Models
{
	public class AvatarPart
	{
		private const string _TRANS_BODY = "ボディ";
		private const string _TRANS_CLOTH = "服";
		private const string _TRANS_ACCE  = "アクセサリー";
		private const string _TRANS_BODYCOL = "ボディ色";
		private const string _TRANS_EYE = "眼";
		private const string _TRANS_MOUTH = "口";
		private const string _TRANS_HAIR  = "髪型";
		private const string _TRANS_TOPS  = "トップス";
		private const string _TRANS_BOTTOM  = "ボトム";
		private const string _TRANS_DRESS   = "ドレス";
		private const string _TRANS_SHOES    = "シューズ";
		private const string _TRANS_HEAD     = "ヘッド";
		private const string _TRANS_ARM      = "アーム";
		private const string _TRANS_FACE      = "フェイス";
		private const string _TRANS_ETC      = "ETC";

		public const string INIT   = "init";
		public const string UPDATE = "update";

		/// <summary>
		/// Every loaded part keyed by id; UpdateParam fills it and ID reads it.
		/// </summary>
		private static Dictionary<int,AvatarPart> __parts = new Dictionary<int,AvatarPart>();
		/// <summary>
		/// Parts chosen by SetRegisterParts, kept in the order of the ids given.
		/// </summary>
		private static List<AvatarPart> __registPart = new List<AvatarPart>();

		private int id;
		private string name;
		private int offsetX;
		private int offsetY;
		private float offsetScale;
		private string image;
		private int type;
		private Color color;
		private int powerType;
		private int power;
		private int duration;
		private string caption;
		private string iconImage;
		private List<int> equipLayers;

		/// <summary>
		/// Private, so instances are only made inside UpdateParam and each id maps to one shared
		/// object.
		/// </summary>
		private AvatarPart(int i){ id = i; }
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		public string Image
		{
			get { return this.image; }
			set { this.image = value; }
		}
		public int Type
		{
			get { return this.type; }
			set { this.type = value; }
		}
		public Color Color
		{
			get { return this.color; }
			set { this.color = value; }
		}
		public int PowerType
		{
			get { return this.powerType; }
			set { this.powerType = value; }
		}
		public int Power
		{
			get { return this.power; }
			set { this.power = value; }
		}
		public int Duration
		{
			get { return this.duration; }
			set { this.duration = value; }
		}
		public string Caption
		{
			get { return this.caption; }
			set { this.caption = value; }
		}
		public string IconImage
		{
			get { return this.iconImage; }
		}
		public List<int> EquipLayers
		{
			get { return this.equipLayers; }
		}
		public int PartsID
		{
			get { return this.id; }
		}

		// image = 'body_s_p500', 'body_p500'
		public static void UpdateParam( AvatarPartParam param )
		{
			var i = param.id;
			// Creates the part on first sight and otherwise overwrites its fields, so objects
			// already handed out see the new values.
			if( !__parts.ContainsKey(param.id) ) __parts[param.id] = new AvatarPart(param.id);
			__parts[i].id = param.id;
			__parts[i].name = param.name;
			__parts[i].image = param.image;
			__parts[i].type = param.parts_type;
			__parts[i].powerType = param.power_type;
			__parts[i].power = param.power;
			__parts[i].duration = param.duration;
			__parts[i].caption = param.caption;
			// param.color packs three decimal channels as RRRGGGBBB, each inverted from 255:
			// 255000128 gives blue 128, green 0 and red 255, so the colour is (0, 1, 127/255).
			int color = param.color;
			int colorBlue = color % 1000;
			color-= colorBlue;
			color /= 1000;
			int colorGreen = color % 1000;
			color -= colorGreen;
			color /= 1000;
			int colorRed = color % 1000;
			__parts[i].color = new Color( ((float)(255 - colorRed))/255 , ((float)(255 - colorGreen))/255, ((float)(255 - colorBlue))/255 );

			// Splits on '|' and '+'. Each piece containing _p adds the number after its last _p as
			// a layer, and the image name is the text before _p in the last such piece, so
			// 'body_s_p500' gives layer 500 and image 'body_s'. A non-numeric suffix makes
			// int.Parse throw.
			var pieces = param.image.Split(new char[]{'|','+'} );
			var layers = new List<int>();
			string image = string.Empty;
			for( var j=0; j<pieces.Length; j++ )
			{
				var mark = pieces[j].LastIndexOf("_p");
				if( mark != -1 )
				{
					layers.Add(int.Parse(pieces[j].Substring(mark + 2)));
					image = pieces[j].Substring(0,mark);
				}
			}
			
			// For type 3 the icon name is built from the colour in hex with no zero padding, so a
			// channel of 0 writes a single digit.
			if( param.parts_type == 3 )
			{
				Color col = __parts[i].color;
				image = "#" + Convert.ToString((int)(col.r * 255), 16) + Convert.ToString((int)(col.g * 255), 16) + Convert.ToString((int)(col.b * 255), 16);
			}

			// With no _p piece, image stays empty and the icon name is just icon_.
			__parts[i].iconImage = "icon_" + image;
			__parts[i].equipLayers = layers;
		}

		public static void InitData( AvatarPartParam[] data )
		{
			foreach( AvatarPartParam param in data ){
				UpdateParam(param);
			}
		}
		
		public static AvatarPart ID( int i )
		{
			// Throws KeyNotFoundException for an id not yet loaded through InitData or
			// UpdateParam.
			return __parts[i];
		}
		
		public static void SetRegisterParts(int[] ids)
		{
			// Each call sets the whole list, so a second one does not add to the first.
			__registPart.Clear();
			foreach(int id in ids)
			{
				__registPart.Add(ID(id));
			}
		}

		public static AvatarPart[] GetRegisterParts()
		{
			return __registPart.ToArray();
		}

		public static Dictionary<int,AvatarPart> GetDic()
		{
			// Returns the live registry, not a copy.
			return __parts;
		}

	}
}
