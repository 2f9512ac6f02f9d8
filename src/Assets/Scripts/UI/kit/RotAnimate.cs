/*
 * Makes a two-frame wobble: every timeBetweenFrameChanges seconds the object flips between its
 * starting angle and that angle rotated by rot. The wait is created once in Awake, so changing the
 * interval later has no effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara.UI
{
    public class RotAnimate : MonoBehaviour
    {
        public Vector3 rot;
        Vector3 originalAngle;

        public float timeBetweenFrameChanges = 1f;

        WaitForSeconds timer;

        private void Awake()
        {
            timer = new WaitForSeconds(timeBetweenFrameChanges);
            originalAngle = transform.eulerAngles;
        }

        private void OnEnable()
        {
            StartCoroutine(Loop());
        }

        IEnumerator Loop()
        {
            //While the coin is enabled.
            while (true)
            {
                yield return timer;
                transform.eulerAngles = originalAngle;
                yield return timer;
                // Rotate with a Vector3 turns in local space, starting from the original angle
                // restored two waits earlier.
                transform.Rotate(rot);
            }
        }
    }
}
