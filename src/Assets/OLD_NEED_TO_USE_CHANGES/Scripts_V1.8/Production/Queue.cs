using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Lorlara.UI;

namespace Lorlara {
    /// <summary>
    /// This script defines whether the state of the queue, paid or unpaid.
    /// </summary>

    public class Queue : MonoBehaviour {

        /// <summary>
        /// Shared by every queue. When false, tapping a locked queue does nothing, since
        /// OpenPurchaseWindow opens no window.
        /// </summary>
        public static bool enableQueuePurchase = true;

        /// <summary>
        /// Counts unlocked queues across all instances. Unlock raises it and nothing here lowers
        /// it, so each Setup that unlocks adds one.
        /// </summary>
        public static int queueSize;

        /// <summary>
        /// Also forms the save key "Queue" + number and the slot index used for refunds. Two queues
        /// with the same number share one saved state.
        /// </summary>
        [SerializeField] private int queueNumber;
        public UserInterface userInterface;
        public GameObject nextQueue;
        public Currency currency;
        public int cost;
        public Sprite unlockedIcon;
        public Sprite lockedIcon;
        public Image deleteIcon;

        public UnityAction tryPruchase;

        //internal states
        private ActiveDesign design;
        private Button button;
        private Image image;
        private string savename;
        private bool primedForRemove;
        private WaitForSeconds wait;
        private Coroutine removeTimer;
        private bool unlocked;

        public bool IsUnlocked { get { return unlocked; } }

        /// <summary>
        /// Setup both the starting sprite and the state of the queue (user paid or not)
        /// </summary>
        public void Setup() 
        {
            // Gives the second tap one second to confirm a removal.
            wait = new WaitForSeconds(1f);

            image = GetComponent<Image>();
            button = GetComponent<Button>();

            // Handed to the purchase window, so confirming there runs Purchase.
            tryPruchase += Purchase;
            image.sprite = lockedIcon;

            //check if this queue has been purchased before
            savename = "Queue" + queueNumber;
            // A stored 1 means purchased. The first run writes 0, so the key exists from then on.
            if (GameStats.ContainsInt(savename))
                unlocked = GameStats.GetInt(savename) == 1;
            else
                GameStats.Set(savename, 0);

            //if this is free or purchased before, then unlock
            if (cost == 0 || unlocked) Unlock();

            //setup the button
            button.onClick.AddListener(() => ButtonAction());
        }

        /// <summary>
        /// If the player is able to purchase upgrades to their queues, open the unlock window.
        /// Only if the queue is locked
        /// </summary>
        public void OpenPurchaseWindow()
        {
            // Both the progression gate and the static flag must allow it.
            if (!PlayerProgression.instance.allowUpgradeOfSlots) return;

            if (enableQueuePurchase)
                userInterface.OpenQueuePurchaseWindow(currency, cost, tryPruchase);        
        }

        /// <summary>
        /// (info.22) Purchase this queue.
        /// </summary>
        public void Purchase()
        {
            // Only Coins and Buttons are checked and charged. An early return leaves the queue
            // locked and nothing saved.
            switch (currency)
            {
                case (Currency.Coins):
                    if (!GameManager.Instance.HasCoins(cost)) return;
                    GameManager.Instance.SpendCoins(cost);
                break;

                case (Currency.Buttons):
                    if (!GameManager.Instance.HasButtons(cost)) return;
                    GameManager.Instance.SpendButtons(cost);
                break;
            }

            // Persisted before unlocking, so the next Setup restores the unlocked state.
            GameStats.Set(savename, 1);
            
            Unlock();
        }

        /// <summary>
        /// Sets the unlocked visuals of this queue.
        /// </summary>
        private void Unlock()
        {
            // Queues unlock as a chain: the next one is only activated once this one unlocks.
            unlocked = true;
            image.sprite = unlockedIcon;
            userInterface.AddQueue(button);
            queueSize++;

            if (nextQueue != null)
                nextQueue.SetActive(true);
        }

        private void ButtonAction()
        {
            if (unlocked)
                TryRemove();
            else
                OpenPurchaseWindow();
        }


        /// <summary>
        /// (info.23) If it is first time pressed, then prompt to remove in revert window.
        /// If pressed a second time, then execute the removal.
        /// Also removes ingradients that was baked before
        /// the removal.
        /// </summary>
        public void TryRemove()
        {
            if (!PlayerProgression.instance.AllowRefundingItems) return;

            AudioManager.instance.PlayTapSound();

            Debug.LogWarning(GameManager.Instance.ProductionQueue.Count + "   " + queueNumber);
            // A slot at or past the end of the production queue holds no item. For example, with 2
            // items, queue 2 opens the designer instead.
            if (GameManager.Instance.ProductionQueue.Count <= queueNumber)
            {
                GameManager.Instance.OpenDesigner();
                return;
            }

            // A second tap within the window refunds. Stopping the timer keeps it from clearing
            // the flags afterwards.
            if (primedForRemove) {
                Debug.Log("Removing item from queue");
                RemoveItemFromQueue();
                deleteIcon.enabled = false;
                primedForRemove = false;
                StopCoroutine(removeTimer);
            }
            else {
                primedForRemove = true;
                deleteIcon.enabled = true;
                removeTimer = StartCoroutine(RemoveTimer());
            }
        }

        /// <summary>
        /// After one second the prime lapses, so the next tap starts over.
        /// </summary>
        private IEnumerator RemoveTimer() {
            yield return wait;
            deleteIcon.enabled = false;
            primedForRemove = false;
        }

        public void RemoveItemFromQueue()
        {
            GameManager.Instance.RefundItemFromQueue(queueNumber);
            AudioManager.instance.PlayTapSound();
        }

    }
}
