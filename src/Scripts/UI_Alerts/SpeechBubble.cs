/*
 * Shows a bubble that switches between two sprites every SpeechBubbleAnimateSpeed seconds. An
 * optional overlay is visible only while the first sprite is on. Starting replaces any running
 * animation, and stopping hides all three images.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara.Alerts
{
    public class SpeechBubble : MonoBehaviour
    {
        [SerializeField] private Image bubble;
        [SerializeField] private Image speech;
        [SerializeField] private Image overlaySpeech;

        public bool On { get { return on; } }
        private bool on = false;

        WaitForSeconds waitForFlash;

        private float flashTime = 1f;

        void Awake()
        {
            flashTime = GameManager.Instance.Settings.SpeechBubbleAnimateSpeed;
            bubble.enabled = false;
            speech.enabled = false;
            // Cached once, so later changes to the setting do not affect this bubble.
            waitForFlash = new WaitForSeconds(flashTime);
        }

        public void StartSpeechBubble(Sprite image1, Sprite image2, Sprite overlayImage1 = null)
        {
            StopAllCoroutines();
            bubble.enabled = true;
            speech.sprite = image1;
            speech.enabled = true;
            overlaySpeech.sprite = overlayImage1;
            // A Sprite converts to bool, so a null overlay keeps its object hidden.
            overlaySpeech.gameObject.SetActive(overlayImage1);
            on = true;
            StartCoroutine(Flash(image1, image2, overlayImage1));
        }

        IEnumerator Flash(Sprite image1, Sprite image2, Sprite overlayImage1)
        {
            while (true)
            {
                yield return waitForFlash;
                // Any sprite other than image1 switches back to image1; otherwise image2 is shown.
                speech.sprite = (speech.sprite != image1) ? image1 : image2;
                // The overlay follows the sprite: image1 appears with the overlay, image2 without
                // it, then the cycle repeats.
                overlaySpeech.gameObject.SetActive(overlayImage1 && speech.sprite==image1);
            }
        }

        public void StopSpeechBubble()
        {
            bubble.enabled = false;
            speech.enabled = false;
            overlaySpeech.gameObject.SetActive(false);
            StopAllCoroutines();
            on = false;
        }
    }
}
