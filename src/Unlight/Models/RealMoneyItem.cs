/*
 * Holds real-money shop items in one static table keyed by each item's `order` value, not its id.
 * `InitData` puts a blank item at key 0 and then applies each param through `UpdateParam`, which
 * updates matching entries in place. `Index` looks items up by that order key and falls back to
 * key 0, and `All` returns every entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unlight;
using System.Linq;

namespace Unlight.Models
{
    [Serializable]
    public class RealMoneyItem : BaseModel
    {
        public RealMoneyItem(int i)
        {
            this.Id = i;
        }

        /// <summary>
        ///ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 名前
        /// </summary>
        ///<remarks>RM_ITEM_NAME(REAL_MONEY_ITEMS)</remarks>
        public string Name { get; set; }

        /// <summary>
        /// 価格
        /// </summary>
        ///<remarks>PRICE(REAL_MONEY_ITEMS)</remarks>
        public int Price { get; set; }

        /// <summary>
        /// AppleStorePrice
        /// </summary>
        /// <remarks>APPLE_PRICE(REAL_MONEY_ITEMS)</remarks>
        public int ApplePrice { get; set; }

        /// <summary>
        /// 現金アイテムの種類
        /// </summary>
        ///<remarks>RM_ITEM_TYPE(REAL_MONEY_ITEMS)</remarks>
        public int RmItemType { get; set; }

        /// <summary>
        /// 含まれているアイテム
        /// </summary>
        public int ItemId { get; set; }

        public int Num { get; set; }

        /// <summary>
        /// 並び順
        /// 以下はAppleStoreの公開状態
        /// 3 AppleApp申請に確認用にアイテムリストへ表示
        /// 2 AppleApp公開時はアイテムリストへ表示
        /// 1 アイテムの配布をとめる
        /// 0 隔離/調整待ち
        /// </summary>
        ///<remarks>ORDER(REAL_MONEY_ITEMS)</remarks>
        public int Order { get; set; }

        /// <summary>
        /// 現金アイテムの状態        
        /// 1が公開状態
        /// </summary>
        ///<remarks>STATE(REAL_MONEY_ITEMS)</remarks>
        public int State { get; set; }

        public string ImageUrl { get; set; }

        /// <summary>
        /// 概要
        /// </summary>
        public string Description { get; set; }
        private static Dictionary<int, RealMoneyItem> __realMoneyItems = new Dictionary<int, RealMoneyItem>();

        /// <summary>
        /// Two params with the same `order` share one entry, and the later one overwrites the
        /// earlier one's fields, id included. `ItemId`, `Order`, `State` and `ImageUrl` are not set
        /// here, so they keep earlier values or their defaults.
        /// </summary>
        public static void UpdateParam(RealMoneyItemParam param)
        {
            if (!__realMoneyItems.ContainsKey(param.order))
            {
                __realMoneyItems[param.order] = new RealMoneyItem(param.id);
            }

            __realMoneyItems[param.order].Id = param.id;
            __realMoneyItems[param.order].Name = param.name;
            __realMoneyItems[param.order].Price = param.price;
            __realMoneyItems[param.order].ApplePrice = param.apple_price;
            __realMoneyItems[param.order].Num = param.num;
            __realMoneyItems[param.order].RmItemType = param.rm_item_type;
            __realMoneyItems[param.order].Description = param.description;
        }

        public static void InitData(RealMoneyItemParam[] data)
        {
            // An item whose `order` is 0 replaces this blank entry.
            __realMoneyItems[0] = new RealMoneyItem(0);
            foreach (RealMoneyItemParam param in data)
            {
                UpdateParam(param);
            }
        }
        
        /// <summary>
        /// Takes an order key, not an item id; unknown keys return the key-0 entry, and calling
        /// this before `InitData` throws.
        /// </summary>
        public static RealMoneyItem Index(int index){
            if (!__realMoneyItems.ContainsKey(index)) return __realMoneyItems[0];
            return __realMoneyItems[index];
        }
        
        /// <summary>
        /// Includes the key-0 entry, and it follows `Dictionary` enumeration order, which is not
        /// sorted by key.
        /// </summary>
        public static RealMoneyItem[] All()
        {
            return __realMoneyItems.Values.ToArray();
        }
    }
}
