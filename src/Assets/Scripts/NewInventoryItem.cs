/*
 * Fills one inventory entry with an item's title, time, speed, quality, price and icon, and wires
 * its Button to the given selection callback; UpdateOwnedAmount sets the owned count separately.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorlara
{
    public class NewInventoryItem : MonoBehaviour
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text timeText;
        [SerializeField] private Text speedText;
        [SerializeField] private Text qualityText;
        [SerializeField] private Text priceText;
        [SerializeField] private Text ownedText;
        [SerializeField] private Image icon;

        public void Setup(string title, float time, float speed, float quality, int price, Sprite sprite, UnityAction onSelected)
        {
            titleText.text = title.ToUpper();
            // For example, 90 seconds shows as "1m", because seconds are dropped once a minute is
            // reached.
            timeText.text = NumberDisplay.GetTimeFormat(time);
            speedText.text = "+" + NumberDisplay.GetDisplay(speed) + " SPEED";
            qualityText.text = "+" + NumberDisplay.GetDisplay(quality) + "% QUALITY";
            priceText.text = price.ToString();
            icon.sprite = sprite;

            Button button = GetComponent<Button>();
            // Listeners are cleared first so a reused entry does not also fire callbacks from
            // earlier Setup calls. This expects a Button on the same GameObject.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(onSelected);
        }

        public void UpdateOwnedAmount(int amount)
        {
            ownedText.text = "OWNED: " + amount;
        }
    }
}
