/*
 * Animates a UI panel in whenever it is enabled and out whenever it is disabled, using a pop
 * (scale) or a vertical slide. OnEnable starts one lifetime coroutine on GameManager.Instance,
 * which stays alive while this object is inactive. That coroutine plays the in-transition, waits
 * until the panel is deactivated, briefly reactivates it to play the out-transition, and then
 * deactivates it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara
{
    public class Panel : MonoBehaviour
    {
        public enum TransitionStyle { Pop, SlideVertical };

        [SerializeField] TransitionStyle transitionInStyle = TransitionStyle.SlideVertical;
        [SerializeField] TransitionStyle transitionOutStyle = TransitionStyle.SlideVertical;

        /// <summary>
        /// Distance in anchoredPosition units below the resting position where a slide starts when
        /// coming in and ends when going out.
        /// </summary>
        const float offScreenY = 420;

        private RectTransform rectTrans;

        Vector3 baseScale;

        /// <summary>
        /// Non-null while a lifetime is in progress, so an enable that happens in the middle of it
        /// does not start a second one.
        /// </summary>
        Coroutine lifeTimeRoutine = null;

        protected virtual void Awake ()
        {
            rectTrans = GetComponent<RectTransform>();
            baseScale = transform.localScale;
        }

        protected virtual void OnEnable ()
        {
            // Runs on GameManager because coroutines on this object would stop as soon as the
            // panel is deactivated, before the out-transition could play.
            if (lifeTimeRoutine == null)
                lifeTimeRoutine = GameManager.Instance.StartCoroutine(PanelLifetime());
        }

        IEnumerator PanelLifetime ()
        {
            yield return PlayTransition(transitionInStyle, true);

            // Deactivating the panel from elsewhere is the signal to close it.
            while (gameObject.activeSelf)
                yield return null;

            // Reactivation lets the out-transition be seen; OnEnable fires again but starts
            // nothing, because lifeTimeRoutine is still set.
            gameObject.SetActive(true);

            yield return PlayTransition(transitionOutStyle, false);

            gameObject.SetActive(false);

            lifeTimeRoutine = null;
        }

        IEnumerator PlayTransition (TransitionStyle style, bool animIn)
        {
            switch (style)
            {
                case TransitionStyle.Pop:
                    //Is the panel becoming active
                    if (animIn)
                    {
                        // The pop grows from zero to full size, squashes to (0.85, 1.15), rebounds
                        // to (1.1, 0.9), then settles; these are four 0.075 s steps, 0.3 s in all.
                        yield return ScaleAnim(Vector3.zero, baseScale, 0.075f, UCurve.Curve.Flat);

                        yield return ScaleAnim(transform.localScale, Vector3.Scale(baseScale, new Vector3(0.85f, 1.15f, 1f)), 0.075f, UCurve.Curve.Out);
                        yield return ScaleAnim(transform.localScale, Vector3.Scale(baseScale, new Vector3(1.1f, 0.9f, 1f)), 0.075f, UCurve.Curve.InOut);
                        yield return ScaleAnim(transform.localScale, baseScale, 0.075f, UCurve.Curve.InOut);
                    }
                    //The panel is becoming inactive
                    else
                    {
                        yield return ScaleAnim(transform.localScale, Vector3.zero, 0.15f, UCurve.Curve.In);
                    }
                    break;
                case TransitionStyle.SlideVertical:
                    yield return SlideInOut(animIn);
                    break;
                default:
                    // For any style value not handled above, the panel snaps to its resting
                    // position with no animation.
                    rectTrans.anchoredPosition = Vector2.zero;
                    break;
            }

            yield break;
        }

        #region Transitions
        IEnumerator SlideInOut (bool animIn)
        {
            // The x position is kept from where the panel is now and ends at 0; only y slides,
            // from -offScreenY to 0 when coming in, or from its current y to -offScreenY when
            // going out.
            Vector2 startPos = rectTrans.anchoredPosition;
            //If the panel is animating in, start the y offset off screen.
            if (animIn)
                startPos.y = -offScreenY;
            Vector2 endPos = Vector2.zero;
            //If animating out, ensure the panel is pushed off screen
            if (!animIn)
                endPos.y = -offScreenY;

            //If animating in, make sure the scale is normal
            if (animIn)
                transform.localScale = baseScale;

            //While the panel has not been pushed off screen
            float t = 0;
            float animTime = 0.25f;

            //Move by a certain amount per frame
            while (t < animTime)
            {
                t += Time.deltaTime;

                // Coming in eases out (fast start, soft landing); going out eases in; both take
                // 0.25 s.
                float progress = UCurve.Ease(animIn ? UCurve.Curve.Out : UCurve.Curve.In, t / animTime);

                rectTrans.anchoredPosition = Vector2.Lerp(startPos, endPos, progress);

                // If the panel is deactivated mid-slide, the animation stops at once and the
                // lifetime moves on.
                if (!gameObject.activeSelf)
                    yield break;

                yield return null;
            }
        }

        IEnumerator ScaleAnim(Vector3 startScale, Vector3 endScale, float animTime, UCurve.Curve curve)
        {
            float t = 0;

            //While our panel has not transitioned to our end scale
            while (t < animTime)
            {
                //Increment the timer
                t += Time.deltaTime;

                float progress = UCurve.Ease(curve, t / animTime);

                rectTrans.localScale = Vector3.Lerp(startScale, endScale, progress);

                // This gives the same early exit as the slide; in a pop each remaining step still
                // takes one frame before stopping.
                if (!gameObject.activeSelf)
                    yield break;

                yield return null;
            }
        }
        #endregion
    }
}
