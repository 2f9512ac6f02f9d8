/*
 * Connects the shop's in-app products to the AppStore Store API. Doubled coins use a fixed product
 * id, while button bundles and packs use a prefix plus a number. Price lookups and purchases build
 * that id, and OnPurchased parses the number back off the id to grant the matching reward through
 * the shop or PacksHolder.
 */
using UnityEngine;
using AppStore;

namespace Lorlara
{
    public class IapManager : MonoBehaviour
    {
        private const string x2CoinsProduct = "x2coins";
        private const string buttonsProduct = "buttons_";
        private const string packProduct = "pack_";
        private const string unavailable = "Unavailable";

        /// <summary>
        /// Button amounts are listed by bundle index, and a buttons product numbered n grants entry
        /// n. With these defaults, BuyButtons(2) grants 750.
        /// </summary>
        [SerializeField] private int[] buttonBundles = { 100, 300, 750, 2000 };

        public string Get2xCoinsPrice()
        {
            string price;
            // Unlike GetPrice, a missing price here comes back as NULL.
            return Store.TryGetPrice(x2CoinsProduct, out price) ? price : "NULL";
        }

        public bool GetButtonsPrice(int index, out string price)
        {
            return GetPrice(buttonsProduct + index, out price);
        }

        public bool GetPackPrice(int pack, out string price)
        {
            return GetPrice(packProduct + pack, out price);
        }

        /// <summary>
        /// Returns false, with price set to the unavailable text, when the store has no price for
        /// the id.
        /// </summary>
        private bool GetPrice(string productId, out string price)
        {
            if (Store.TryGetPrice(productId, out price))
            {
                return true;
            }
            price = unavailable;
            return false;
        }

        public void BuyPack(int pack)
        {
            Store.Purchase(packProduct + pack, OnPurchased, OnPurchaseFailed);
        }

        public void BuyButtons(int index)
        {
            Store.Purchase(buttonsProduct + index, OnPurchased, OnPurchaseFailed);
        }

        public void Buy2xCoins()
        {
            Store.Purchase(x2CoinsProduct, OnPurchased, OnPurchaseFailed);
        }

        private void OnPurchased(string productId)
        {
            Debug.Log("Purchased " + productId);
            AudioManager.instance.PlaySound(FxClips.SaleComplete);

            // The exact id is checked first and the remaining ids are dispatched by prefix. An id
            // that matches none of them only gets the log entry and the sound.
            if (productId == x2CoinsProduct)
            {
                GameManager.Instance.GetUserInterface().GetShop().Buyx2Coins();
            }
            else if (productId.StartsWith(buttonsProduct))
            {
                // Parses the digits after the prefix, so the number that BuyButtons appended comes
                // back as the bundle index.
                int index = int.Parse(productId.Substring(buttonsProduct.Length));
                GameManager.Instance.GetUserInterface().GetShop().PurchaseButtons(buttonBundles[index]);
            }
            else if (productId.StartsWith(packProduct))
            {
                PacksHolder.instance.CompletePackPurchase(int.Parse(productId.Substring(packProduct.Length)));
            }
        }

        private void OnPurchaseFailed(string productId, string reason)
        {
            Debug.LogWarning("Purchase of " + productId + " failed: " + reason);
        }
    }
}
