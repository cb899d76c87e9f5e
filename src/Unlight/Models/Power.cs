/*
 * Holds every `Power` in one static table keyed by id. `InitData` first puts a blank entry under
 * id 0 and then applies each param through `UpdateParam`, which updates an existing object in
 * place or adds a new one. `ID` returns the entry for an id and falls back to entry 0 for unknown
 * ids, so `InitData` must run before any lookup, or `ID` throws `KeyNotFoundException`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unlight;


namespace Unlight.Models
{
    /// <summary>
    /// カードの攻撃/防御において、担当するCharaPowerの種類
    /// </summary>
    public class Power
    {
            private int id;

            /// <summary>
            /// 防御/攻撃において、相手に使うのか。(false -> 相手に使う攻撃, true -> 自分が使う防御)
            /// </summary>
            private bool effectOther;

            private string effectImage = string.Empty;

            private string caption = string.Empty;
        #region static

            private static Dictionary<int, Power> __powers = new Dictionary<int, Power>();
        #endregion

            /// <summary>
            /// `effectOther` defaults to false, so a power never set by `UpdateParam` counts as
            /// acting on the opponent.
            /// </summary>
            public Power(int i)
            {
                this.id = i;
            }

            /// <summary>
            /// Gets or sets the effect image abName.
            /// </summary>
            /// <value>
            /// The effect image abName.
            /// </value>
            public string EffectImage
            {
                get { return effectImage; }
                set { effectImage = value; }
            }
            /// <summary>
            /// Gets or sets the caption.
            /// </summary>
            /// <value>
            /// The caption.
            /// </value>
            public String Caption
            {
                get { return caption; }
                set { caption = value; }
            }

        /// <summary>
        /// 防御/攻撃において、相手に使うのか。
        /// </summary>
        /// <value>
        ///   <c>false</c> 相手に使う攻撃 
        ///   <c>true</c>  自分が使う防御</value>
        public bool EffectOther
        {
            get { return effectOther; }
            private set{ effectOther = value; }
        }

        /// <summary>
        /// Reuses an existing object, so references already taken from `ID` see the new values.
        /// </summary>
        public static void UpdateParam(PowerParam param)
        {
            if (!__powers.ContainsKey(param.id))
                __powers[param.id] = new Power(param.id);
            __powers[param.id].effectImage = param.effect_image;
            __powers[param.id].caption = param.caption;
            __powers[param.id].effectOther = param.effect_other;
        }
        public static void InitData(PowerParam[] data)
        {
            // A param with id 0 overwrites this blank fallback through `UpdateParam`.
            __powers[0] = new Power(0);
            foreach (PowerParam param in data)
            {
                UpdateParam(param);
            }
        }

        /// <summary>
        /// Unknown ids quietly map to the id-0 entry rather than failing.
        /// </summary>
        public static Power ID(int id)
        {
            if (!__powers.ContainsKey(id))
                return __powers[0];
            else
                return __powers[id];
        }
    }
}
