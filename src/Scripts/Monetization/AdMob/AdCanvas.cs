/*
 * Controls the 2x boost offer. The button appears once a research flag exists in GameStats and
 * opens a screen, and watching a rewarded AdMob ad activates a timed boost kept in GameManager. A
 * coroutine polls the remaining time each frame and restores the button when it reaches zero. The
 * game is saved when the boost starts and again when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    public class AdCanvas : MonoBehaviour
    {
        /// <summary>
        /// Boost length in seconds: 7200 seconds is two hours.
        /// </summary>
        private const float boostTimer = 7200;

        [SerializeField] private GameObject boostButton;
        [SerializeField] private GameObject boostScreen;

        [SerializeField] private GameObject boostOnNotification;

        private bool boostActive = false;

        private string conditionForBoost = "researched_de_woolunderwear";
        // Start is called before the first frame update
        void Start()
        {
            CheckCondition();
        }

        public void CheckCondition()
        {
            // Hides the button until the research flag exists, and also while the screen, the
            // boost or the active-boost notice is showing.
            if (!GameStats.ContainsInt(conditionForBoost) || boostScreen.activeInHierarchy || boostActive || boostOnNotification.activeInHierarchy || boostOnNotification.activeInHierarchy)
            {
                boostButton.SetActive(false);
            }
            else
            {
                boostButton.SetActive(true);
            }
        }
        public void OpenBoostWindow()
        {
            GameManager.Instance.GetUserInterface().CloseTabs();
            boostButton.SetActive(false);
            boostOnNotification.SetActive(false);
            boostScreen.SetActive(true);
        }

        public void CloseBoostWindow()
        {
            boostScreen.SetActive(false);
            // Shows either the offer button or the active-boost notice, depending on whether a
            // boost is running.
            boostButton.SetActive(!boostActive);
            boostOnNotification.SetActive(boostActive);
        }

        public void WatchAdForBoost()
        {
            // The boost starts only from the reward callback. The window closes at once whether or
            // not an ad was shown.
            AdMobAdManager.Instance.PlayRewardedVideoAd(() => ActivateBoost(boostTimer), true);
            CloseBoostWindow();
        }

        public void ActivateBoost(float time)
        {
            boostButton.SetActive(false);
            boostOnNotification.SetActive(true);
            boostScreen.SetActive(false);
            Debug.Log("Activating 2x boost for " + time + " seconds.");
            boostActive = true;
            GameManager.Instance.SetBoostTimeRemaining(time);
            StartCoroutine(DisplayBoost());
            GameManager.Instance.SaveGame();
        }

        IEnumerator DisplayBoost()
        {
            // Waits frame by frame because the countdown lives in GameManager; this coroutine only
            // reacts when it reaches zero.
            while (GameManager.Instance.BoostTimeRemaining() > 0 )
            {
                yield return null;
            }
            boostActive = false;
            boostButton.SetActive(true);
            boostOnNotification.SetActive(false);
            GameManager.Instance.SaveGame();
        }
    }
}
