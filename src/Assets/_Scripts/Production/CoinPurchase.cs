/*
 * Sells a fixed number of buttons for coins, where the coin amount is the price of the Designer's
 * most recently unlocked item scaled by timesAmount; Reload computes that cost and refreshes the
 * label and button state, and Buy spends the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorlara;
using Lorlara.UI;

public class CoinPurchase : MonoBehaviour {

    [SerializeField] private Designer designer;
    [SerializeField] private Text title;
    [SerializeField] private int buttonsAmount = 50;
    [SerializeField] private float timesAmount = 12.5f;
    private int cost;

	public void Reload() {
        if (!designer) {
            designer = FindObjectOfType<Designer>();
            if (!designer) {
                Debug.LogError("Designer is null.");
            }
        }

        // The cast truncates toward zero: a price of 3 gives 37.5, stored as 37, and a price of 40
        // gives 500.
        cost = (int)(designer.GetPriceOfMostRecentlyUnlockedItem() * timesAmount);
        title.text = NumberDisplay.GetDisplay(cost, true) + " COINS";
        // Only the button balance gates the offer; the coin ceiling is checked in Buy.
        GetComponent<Button>().interactable = GameManager.Instance.HasButtons(buttonsAmount);
    }

    /// <summary>
    /// Uses the cost stored by the last Reload, so Reload must run first.
    /// </summary>
    public void Buy() {
        // Refuses the sale with a MAX COINS! popup when the new balance would reach 2100000000 or
        // come out negative.
        if (GameManager.Instance.Coins + cost >= 2100000000L || GameManager.Instance.Coins + cost < 0) {
            CreateTextPopUp.instance.CreateInstance(GameManager.Instance.GetUserInterface().GetCoinWindowPos(), 3, "MAX COINS!", new Vector3(0, 1f, 0), 1f, Color.red, 2f);
            return;
        }

        AudioManager.instance.PlaySound(FxClips.Click);

        // Without enough buttons nothing is spent, but the shop below still reloads.
        if (GameManager.Instance.HasButtons(buttonsAmount)) {
            AudioManager.instance.PlaySound(Lorlara.FxClips.SaleComplete);
            GameManager.Instance.SpendButtons(buttonsAmount);
            GameManager.Instance.AddCoins(cost);
        }

        FindObjectOfType<Shop>().ReloadShop();
    }
}
