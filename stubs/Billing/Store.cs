// Stand-in for the device's billing service (the store the game sells its real-money items
// through). It lists the store's products with their localized prices and answers every purchase
// unpaid: nothing is ever charged and no receipt is ever handed out.
using System;

namespace Billing
{
    /// <summary>One product as the store lists it.</summary>
    public sealed class Product
    {
        public readonly string Id;
        public readonly string LocalizedPrice;

        public Product(string id, string localizedPrice)
        {
            Id = id;
            LocalizedPrice = localizedPrice;
        }
    }

    public static class Store
    {
        /// <summary>The store's listing: the game's real-money items (ids as in real_money_items).</summary>
        static readonly Product[] products =
        {
            new Product("1", "¥120"),
            new Product("2", "¥480"),
        };

        /// <summary>Connects to the store and hands over its product listing.</summary>
        public static void Connect(Action<Product[]> listed)
        {
            listed((Product[])products.Clone());
        }

        /// <summary>Asks the store to buy a product: the answer is always "unpaid" through failed,
        /// never a receipt through paid.</summary>
        public static void Purchase(string productId, Action<string> paid, Action<string> failed)
        {
            failed("unpaid");
        }
    }
}
