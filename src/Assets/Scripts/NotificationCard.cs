/*
 * A single on-screen notification card that eases toward a target position each frame and removes
 * itself after a short time. SetUpCard fills the icon and text, places the card and starts a decay
 * coroutine on the GameManager. When that coroutine fires, the card retargets to its off-screen
 * position and flags itself as decaying, and after twice the smooth time it asks
 * NotificationsManager to destroy it. Until then NotificationsManager sets its stack position each
 * frame.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    public class NotificationCard : MonoBehaviour
    {
        public Image icon;
        public Text info;
        public Button button;

        public Vector3 offScreenPos;

        public float smoothTime = 1;
        public float decayTime = 1;

        private Vector3 targetPos;
        /// <summary>
        /// SmoothDamp velocity, kept between frames so the motion stays continuous.
        /// </summary>
        private Vector3 rVelocity;

        /// <summary>
        /// Once true, the manager stops giving this card a stack slot.
        /// </summary>
        private bool isDecay;

        private WaitForSeconds waitForSmoothTime;

        #region PublicFunctions
        public bool IsDecay()
        {
            return isDecay;
        }

        public void SetUpCard(Sprite icon, string info, Vector3 startTatget)
        {
            UpdateIcon(icon);
            UpdateInfo(info);
            transform.localPosition = startTatget;

            // Twice the smooth time gives SmoothDamp room to reach the off-screen position before
            // the card is destroyed.
            waitForSmoothTime = new WaitForSeconds(smoothTime * 2f);

            // Stays on screen for half of decayTime; with decayTime 1 the card starts leaving
            // after 0.5 seconds.
            GameManager.Instance.StartCoroutine(Decay(new WaitForSeconds(decayTime * 0.5f)));
        }

        public void UpdateIcon(Sprite newIcon)
        {
            icon.sprite = newIcon;
        }

        public void UpdateInfo(string newInfo)
        {
            info.text = newInfo;
        }

        public void UpdateTarget(Vector3 newTarget)
        {
            targetPos = newTarget;
        }
        #endregion

        #region PrivateFunctions
        private void Update()
        {
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPos, ref rVelocity, smoothTime);
        }

        /// <summary>
        /// The removal call both drops the card from the manager's list and destroys its
        /// GameObject.
        /// </summary>
        private IEnumerator Decay(WaitForSeconds timer)
        {
            yield return timer;

            UpdateTarget(offScreenPos);
            isDecay = true;

            yield return waitForSmoothTime;

            NotificationsManager.instance.RemoveNotification(this);
        }
        #endregion
    }
}
