/*
 * Lets other code fill in one inventory entry's display. Each setter writes through a single
 * serialized reference, so that reference must be assigned before the matching call or the call
 * throws.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    public class InventoryUI : MonoBehaviour
    {
        public Text levelText;

        [SerializeField] private Text titleText;
        [SerializeField] private Text descriptionText;
        [SerializeField] private Text actionText;
        [SerializeField] private Text costText;
        [SerializeField] private GameObject currencyIcon;
        [SerializeField] private GameObject lockedCover;

        public void SetTitle(string title)
        {
            titleText.text = title;
        }

        public void SetDescription(string description)
        {
            descriptionText.text = description;
        }

        public void SetAction(string action)
        {
            actionText.text = action;
        }

        public void SetCost(string cost)
        {
            costText.text = cost;
        }

        /// <summary>
        /// Toggles the whole currency icon object, not a component on it.
        /// </summary>
        public void SetCurrencyIconState(bool show)
        {
            currencyIcon.SetActive(show);
        }

        /// <summary>
        /// Cover visibility is the inverse of the flag: false shows lockedCover and true hides it.
        /// </summary>
        public void ChangLockState(bool unlocked)
        {
            lockedCover.SetActive(!unlocked);
        }
    }
}
