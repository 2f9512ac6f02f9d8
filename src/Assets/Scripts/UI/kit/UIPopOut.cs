/*
 * Scales an object in from zero when enabled and then pulses it, or just pulses it, with pauses of
 * random length in between. OnEnable resets progress, stops old coroutines and starts PopUp or
 * Pulse; PopUp hands over to Pulse once it finishes.
 */
using System.Collections;
using UnityEngine;

namespace Lorlara.UI
{
    public class UIPopOut : MonoBehaviour
    {
        public float popUpTime = 1;
        public float pulseTime = 1;
        public float pulseIncrease = 0.2f;
        public float minWaitTime;
        public float maxWaitTime;

        float popRange;
        float pulseRange;
        Vector3 targetSize;
        public bool pop = true;
        public bool pulse = true;

        WaitForSeconds timer;

        public AnimationCurve popUpSizeOverTime;
        public AnimationCurve pulseOverTime;

        private void OnEnable()
        {
            // One random wait between minWaitTime and maxWaitTime is picked per enable; Pulse
            // picks a fresh one each cycle.
            timer = new WaitForSeconds(Random.Range(minWaitTime, maxWaitTime));
            popRange = 0;
            pulseRange = 0;

            //Stop running previous coroutines if needed.
            StopAllCoroutines();
            //Set the target size.
            targetSize = new Vector3(1, 1, 1) * (1 + pulseIncrease);

            if (pop)
            {
                StartCoroutine(PopUp());
            }
            else if (pulse)
            {
                StartCoroutine(Pulse());

            }
        }

        IEnumerator PopUp()
        {
            while (popRange < 1)
            {
                popRange += (Time.deltaTime / popUpTime);

                // Growth follows popUpSizeOverTime and lasts about popUpTime seconds.
                transform.localScale = Vector3.Lerp(Vector3.zero, targetSize, popUpSizeOverTime.Evaluate(popRange));
                yield return null;
            }

            if (pulse)
            {
                StartCoroutine(Pulse());

            }
        }

        IEnumerator Pulse()
        {
            float rangeLastFrame = -1;
            // Pulses always range between unit scale and 1 + pulseIncrease, whatever size the
            // object had before.
            targetSize = new Vector3(1, 1, 1);
            //Assume we the following range to be 1 so it has the range a pulse needs, this can only start going down after this is run once.
            pulseRange = 1;

            while (true)
            {
                transform.localScale = Vector3.Lerp(targetSize, targetSize * (1 + pulseIncrease), pulseOverTime.Evaluate(pulseRange));
                //If the range is actively increasing...
                if ((pulseRange < 1 && rangeLastFrame < pulseRange) || pulseRange <= 0)
                {
                    rangeLastFrame = pulseRange;
                    pulseRange += (Time.deltaTime / pulseTime);
                }

                //If the range is actively decreasing...
                if ((pulseRange > 0 && rangeLastFrame > pulseRange) || pulseRange >= 1)
                {
                    rangeLastFrame = pulseRange;
                    pulseRange -= (Time.deltaTime / pulseTime);
                }


                // A random pause only happens at the small end of a pulse.
                if (pulseRange <= 0)
                {
                    timer = new WaitForSeconds(Random.Range(minWaitTime, maxWaitTime));
                    yield return timer;
                }
                else
                {
                    yield return null;
                }
            }
        }
    }
}
