using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara.UI
{
    /// <summary>
    /// Allows for the edit of the colour and alpha of a particular 2D image. Used to flash or "pulse" the image.
    /// </summary>
    public class ImageLightPulse : MonoBehaviour
    {
        public Image targetImage;

        [Range(0,1)] public float brightness = 1f;
        public float pulseTime = 1f;
        public float delayPulsetime;
        public float delayStartTime = 0.1f;

        public Color startColour;
        public Color endColour;
        float curRange;

        Coroutine loop;

        WaitForSeconds startDelay;
        WaitForSeconds delayBetweenPulse;
                
        /// <summary>
        /// Resetting curRange makes every enable start from startColour after the start delay.
        /// </summary>
        public IEnumerator Init ()
        {
            curRange = 0;
            yield return startDelay;
            // The handle is kept so StopLight can end this loop.
            loop = StartCoroutine(Pulse());
        }

        /// <summary>
        /// Stops the light after it has been pulsed.
        /// </summary>
        public void StopLight ()
        {
            if(loop != null)
                StopCoroutine(loop);
            //Set the image colour to the start for support when the brightness is changed next.
            targetImage.color = startColour;
        }

        void OnEnable ()
        {
            if(targetImage != null)
            {
                // The waits are rebuilt on each enable, so delay changes take effect next time.
                // With no targetImage, nothing starts.
                startDelay = new WaitForSeconds(delayStartTime);
                delayBetweenPulse = new WaitForSeconds(delayPulsetime);
                StartCoroutine(Init());
            }
        }
        void OnDisable ()
        {
            // Disabling leaves the image at startColour.
            StopLight();
        }

        /// <summary>
        /// Pulses the image.
        /// </summary>
        IEnumerator Pulse ()
        {
            while(true)
            {
                // The colour rises only to brightness, so 0.5 stops halfway to endColour. Each
                // rise or fall over the full range takes pulseTime / 2 seconds.
                while (curRange < brightness)
                {
                    //Lerp the colour using the range curring values.
                    targetImage.color = Vector4.Lerp(startColour, endColour, curRange);
                    curRange += Time.deltaTime / (pulseTime * 0.5f);
                    yield return null;
                }

                while (curRange > 0)
                {
                    //Lerp the colour using the range curring values.
                    targetImage.color = Vector4.Lerp(startColour, endColour, curRange);
                    curRange -= Time.deltaTime / (pulseTime * 0.5f);
                    yield return null;
                }

                // Pauses for delayPulsetime between pulses.
                yield return delayBetweenPulse;
            }
        }
    }
}
