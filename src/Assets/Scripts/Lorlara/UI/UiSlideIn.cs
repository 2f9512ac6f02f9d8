/*
 * Slides a UI element from the local position it has when enabled to its parent's origin, eased by
 * an animation curve. When disabled, it snaps back to that recorded start.
 */
using System.Collections;
using UnityEngine;

namespace Lorlara.UI
{

    public class UiSlideIn : MonoBehaviour
    {
        public AnimationCurve slideOverTime;

        private Vector3 startPos;

        public float slideTime = 1.0f;

        private void OnEnable()
        {
            startPos = transform.localPosition;
            SlideToPos(Vector3.zero, slideTime);
        }

        private void OnDisable()
        {
            transform.localPosition = startPos;
        }

        public void SlideToPos(Vector3 targetPos, float slideTime)
        {
            StartCoroutine(Slide(transform.localPosition, targetPos, slideTime));
        }

        private IEnumerator Slide(Vector3 from, Vector3 to, float time)
        {
            float range = 0.0f;
            
            while (range < 1.0f)
            {
                // Each frame adds its share of the duration. With time 0.5 and 0.02 s frames,
                // progress rises by 0.04 per frame, and the last sample can pass 1.
                range += Time.deltaTime / time;

                transform.localPosition = Vector3.Lerp(from, to, slideOverTime.Evaluate(range));
                yield return null;
            }   
        }
    }
}
