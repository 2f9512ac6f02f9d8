/*
 * Singleton that creates notification cards and stacks them each frame. A card is instantiated
 * from the prefab under this transform and added to a list. Each Update gives every card in the
 * list a target position by its index, while decaying cards get their off-screen position. For the
 * first allowNotifcationsAfter seconds, or when player progression disallows notifications, a new
 * card's button object is destroyed and the card is taken out of the list. Cards call
 * RemoveNotification once their decay ends.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    public class NotificationsManager : MonoBehaviour
    {
        public static NotificationsManager instance;

        public GameObject notificationPrefab;

        public Vector3 direction;
        public float cardHeightOffset = 60;

        public float allowNotifcationsAfter = 1;
        /// <summary>
        /// Becomes true only after the Allow coroutine waits out allowNotifcationsAfter.
        /// </summary>
        bool allowNotifcations;

        private List<NotificationCard> cards = new List<NotificationCard>();

        private Vector3 scaleFactor;

        #region PublicFunctions
        private void Awake()
        {
            // A second manager destroys its own GameObject, so only the first one is kept in
            // instance.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            scaleFactor = new Vector3(1, 1, 1);
            StartCoroutine(Allow());
        }

        private IEnumerator Allow()
        {
            yield return new WaitForSeconds(allowNotifcationsAfter);
            allowNotifcations = true;
        }

        private void Update()
        {
            SortCards();
        }

        /// <summary>
        /// The index counts every card, decaying ones too, so with an offset of 60 the card at
        /// index 2 targets 120 units along direction.
        /// </summary>
        private void SortCards()
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (!cards[i].IsDecay())
                {
                    cards[i].UpdateTarget(direction * cardHeightOffset * i);
                }
                else
                {
                    cards[i].UpdateTarget(cards[i].offScreenPos);
                }
            }
        }

        public Button CallNotification(Sprite icon, string message)
        {
            GameObject newCard = Instantiate(notificationPrefab);
            newCard.transform.parent = transform;
            newCard.transform.localScale = scaleFactor;

            NotificationCard card = newCard.GetComponent<NotificationCard>();
            // The card starts at its off-screen position and then eases into its slot.
            card.SetUpCard(icon, message, card.offScreenPos);

            cards.Add(card);

            // The button is still returned, so callers can add listeners in either case.
            if (!allowNotifcations || !PlayerProgression.instance.AllowNotifications)
            {
                Destroy(card.button.gameObject);
                cards.Remove(card);
            }

            if(allowNotifcations && message.Contains("Researched"))
            {
                // The first ten characters of the message are dropped before the rest is reported
                // to Analytics.
                Analytics.DesignResearched(message.Remove(0, 10));
            }

            return card.button;
        }

        /// <summary>
        /// Removal from the list happens first; the GameObject is destroyed only if the card still
        /// exists.
        /// </summary>
        public void RemoveNotification(NotificationCard cardToRemove)
        {
            cards.Remove(cardToRemove);

            if (cardToRemove)
            {
                Destroy(cardToRemove.gameObject);
            }
        }
        #endregion
    }
}
