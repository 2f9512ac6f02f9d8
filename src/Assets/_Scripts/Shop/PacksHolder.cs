/*
 * Runs the in-app pack shop: it hides packs that are purchased or not yet available in a list,
 * shows one pack's contents and price in a window, hands purchases to IapManager and grants the
 * contents once a purchase is completed. A countdown kept in the save runs down every frame, and
 * once it is below zero pack 0 is treated as purchased and leaves the list. Pack indexes are
 * shared by the packs array, the children of packListHolder and PurchasedPacks, so their order
 * must match.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorlara.UI;

namespace Lorlara
{
    public class PacksHolder : MonoBehaviour
    {
        /// <summary>
        /// GameStats key that triggers Check's one-time automatic opening of pack 0 once its stored
        /// int is above zero.
        /// </summary>
        [SerializeField] private string autoshowpackunlock = "de_woolskirt";

        [SerializeField] private Pack[] packs;
        [SerializeField] private UserInterface ui;

        [SerializeField] private Text timedPackCountdown;

        [SerializeField] private GameObject packsList;
        [SerializeField] private GameObject packWindow;
        [SerializeField] private Transform packListHolder;
        [SerializeField] private CharacterTab characterTab;

        [Header("Pack Information")]
        [SerializeField] private Text titleText;
        [SerializeField] private Text buttonsText;
        [SerializeField] private Text coinsText;
        [SerializeField] private Text chocolateText;
        [SerializeField] private Text coffeeText;
        [SerializeField] private Text bananaText;
        [SerializeField] private Text priceText;
        [SerializeField] private Button button;
        [SerializeField] private IapManager iap;

        private bool timedPackActive = true;

        private bool showedPack;
        /// <summary>
        /// Stays -1 until OpenPack shows a pack that has not been purchased; BuyPack buys whatever
        /// index it holds.
        /// </summary>
        private int currentViewingPack = -1;

        public static PacksHolder instance;

        private void Awake()
        {
            // Static access point; when several instances wake, the last one's Awake sets it.
            instance = this;
        }

        void Start()
        {
            UpdatePackInfo();

            // The flag is kept in PlayerPrefs, so the automatic pack display happens once across
            // sessions.
            if (PlayerPrefs.HasKey("showedPack"))
                showedPack = PlayerPrefs.GetInt("showedPack") == 1 ? true : false;
        }

        public void Check()
        {
            if (!showedPack && GameStats.ContainsInt(autoshowpackunlock) && GameStats.GetInt(autoshowpackunlock) > 0)
            {
                showedPack = true;
                PlayerPrefs.SetInt("showedPack", showedPack ? 1 : 0);
                // Invoke looks the method up by its name, so renaming ShowPack0 silently stops the
                // one-second delayed display.
                Invoke("ShowPack0", 1);                
            }
        }

        void ShowPack0()
        {
            OpenPack(0);
        }

        private void UpdatePackInfo()
        {
            // When the countdown is below zero and pack 0 was never bought, pack 0 is added to
            // PurchasedPacks so it is hidden like a bought pack.
            if (!GameManager.Instance.PurchasedPacks.Contains(0) && GameManager.Instance.Persistence.Save.timeLeftToBuyLtiap < 0)
            {
                Debug.Log("Removing timed pack");
                timedPackActive = false;
                GameManager.Instance.PurchasedPacks.Add(0);
            }

            // remove packs already purchased
            int removed = 0;
            // Child i of packListHolder stands for pack i.
            for (int i = 0; i < packListHolder.transform.childCount; i++)
            {
                if (GameManager.Instance.PurchasedPacks.Contains(i))
                {
                    packListHolder.GetChild(i).gameObject.SetActive(false);
                    removed++;
                }
            }

            // check if unlocked pack
            if (!GameManager.Instance.PurchasedPacks.Contains(1) && !GameManager.Instance.PurchasedPacks.Contains(2))
            {
                // Each of packs 2, 3 and 4 stays hidden until the pack before it or the pack
                // itself is purchased; a pack already hidden by the loop fails these conditions,
                // so it is not counted twice.
                packListHolder.GetChild(2).gameObject.SetActive(false);
                removed++;
            }

            // check if unlocked pack
            if (!GameManager.Instance.PurchasedPacks.Contains(2) && !GameManager.Instance.PurchasedPacks.Contains(3))
            {
                packListHolder.GetChild(3).gameObject.SetActive(false);
                removed++;
            }

            // check if unlocked pack
            if (!GameManager.Instance.PurchasedPacks.Contains(3) && !GameManager.Instance.PurchasedPacks.Contains(4))
            {
                packListHolder.GetChild(4).gameObject.SetActive(false);
                removed++;
            }

            // remove the pack offer if no packs to sell
            if (removed == packListHolder.transform.childCount - 1)
            {
                packListHolder.GetChild(0).gameObject.SetActive(false);
            }
        }

        void Update()
        {
            // Shows the countdown, then lowers it by the frame time; it keeps falling below zero
            // and is checked again on the next UpdatePackInfo.
            timedPackCountdown.text = NumberDisplay.GetTimeFormat(GameManager.Instance.Persistence.Save.timeLeftToBuyLtiap);
            GameManager.Instance.Persistence.Save.timeLeftToBuyLtiap -= Time.deltaTime;
        }

        public void OpenPack(int pack)
        {
            // Refreshes the list and closes tabs and the window first, so a purchased pack returns
            // with nothing open.
            UpdatePackInfo();

            ui.CloseTabs();
            packWindow.SetActive(false);

            if (GameManager.Instance.PurchasedPacks.Contains(pack))
            {
                return;
            }

            titleText.text = packs[pack].packName;
            buttonsText.text = " +" + packs[pack].buttons.ToString();
            coinsText.text = " +" + NumberDisplay.GetDisplay(packs[pack].coins, true);
            chocolateText.text = " +" + packs[pack].chocolateBars.ToString();
            coffeeText.text = " +" + packs[pack].coffee.ToString();
            bananaText.text = " +" + packs[pack].bananas.ToString();

            string price;
            // A pack whose price IapManager cannot provide is shown with its buy button disabled.
            bool gotPrice = iap.GetPackPrice(pack, out price);
            button.interactable = gotPrice;
            priceText.text = price;

            currentViewingPack = pack;

            packWindow.SetActive(true);
        }

        public void SetPacks(bool on)
        {
            UpdatePackInfo();
        }

        /// <summary>
        /// Buys a pack using the IAP script.
        /// </summary>
        public void BuyPack()
        {
            // A pack bought since the window opened only closes the window.
            if (GameManager.Instance.PurchasedPacks.Contains(currentViewingPack))
            {
                packWindow.SetActive(false);
                return;
            }

            // This call grants nothing here; pack contents are granted only in
            // CompletePackPurchase.
            iap.BuyPack(currentViewingPack);
        }

        public void CompletePackPurchase(int chosenPack)
        {
            // Recorded before UpdatePackInfo so the refresh hides this pack and unlocks the next
            // one.
            GameManager.Instance.PurchasedPacks.Add(chosenPack);

            UpdatePackInfo();

            GameManager.Instance.AddButtons(packs[chosenPack].buttons);
            GameManager.Instance.AddCoins(packs[chosenPack].coins);

            // Consumables are added one inventory item at a time, using fixed item ids.
            for (int x = 0; x < packs[chosenPack].chocolateBars; x++)
                characterTab.AddItemToInventory("bo_chocolatered");

            for (int x = 0; x < packs[chosenPack].coffee; x++)
                characterTab.AddItemToInventory("bo_drinkyellow");

            for (int x = 0; x < packs[chosenPack].bananas; x++)
                characterTab.AddItemToInventory("bo_bananas");

            packWindow.SetActive(false);

            // Saves after all rewards are granted.
            GameManager.Instance.SaveGame();
        }

    }
}
