// Stands in for the app store behind the project's IapManager: it answers unpaid unless a test sets Sells.
using System;
using UnityEngine.StandIn;

namespace AppStore
{
    public static class Store
    {
        public static bool Sells;

        public static bool TryGetPrice(string productId, out string price)
        {
            price = Sells ? "$0.99" : null;
            return Sells;
        }

        public static void Purchase(string productId, Action<string> onPurchased, Action<string, string> onFailed)
        {
            if (Sells)
            {
                onPurchased(productId);
                return;
            }
            Engine.Log("Store: purchase of " + productId + " failed: unpaid");
            onFailed(productId, "unpaid");
        }
    }
}
