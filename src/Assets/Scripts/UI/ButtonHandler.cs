/*
 * Gives a UI element squash-and-stretch feedback as the pointer presses, drags onto, leaves or
 * releases it, and can add an idle pulse. The pointer callbacks set the touching flag and hand one
 * of three scale coroutines to StartAnim, which keeps at most one running through transitionAnim.
 * Every animation eases from the current scale toward a shape derived from baseScale, so an
 * interrupted animation continues smoothly. The pulse loop runs on this object and only writes the
 * scale while no transition is running and the button is not held.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorlara
{
    public class ButtonHandler : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, IPointerEnterHandler
    {
        public enum PassiveAnim { None, Pulse };
        [SerializeField] PassiveAnim passiveAnimType = PassiveAnim.None;

        /// <summary>
        /// True from press (or dragging in with the left button held) until release or exit; it
        /// decides whether release plays the click animation and holds the pulse still.
        /// </summary>
        bool isTouchingButton = false;

        bool initialized = false;
        /// <summary>
        /// Runs on GameManager.Instance rather than this object, so it has to be stopped through
        /// that same instance; each animation nulls it when it finishes, which lets the pulse
        /// resume.
        /// </summary>
        Coroutine transitionAnim = null;
        Coroutine passiveAnim = null;

        /// <summary>
        /// Rest size that all animations are built from and return to.
        /// </summary>
        Vector3 baseScale = Vector3.one;

        private void Awake()
        {
            Init();
        }

        private void OnEnable()
        {
            // Stopping any old pulse first keeps repeated enables from stacking several pulse
            // loops on the same transform.
            if (passiveAnim != null)
                StopCoroutine(passiveAnim);

            if (passiveAnimType == PassiveAnim.Pulse)
                passiveAnim = StartCoroutine(PulseAnim());
        }

        /// <summary>
        /// Setup the manager and do base scale calculations
        /// </summary>
        /// <returns>Itself</returns>
        public ButtonHandler Init ()
        {
            if (initialized)
                return this;

            // Records the scale set on the object as its rest size; Awake calls this before any
            // pointer event can arrive.
            baseScale = transform.localScale;

            return this;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Entering only counts as a touch while the left mouse button is held, so dragging
            // onto the button squashes it, but simply hovering does not.
            if (Input.GetMouseButton(0))
            {
                isTouchingButton = true;

                StartAnim(OnTouchAnim());
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            isTouchingButton = true;

            StartAnim(OnTouchAnim());
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isTouchingButton = false;

            StartAnim(ReturnToDefaultAnim());
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // The click animation plays only if the pointer is still on the button; leaving first
            // has already cleared the flag and started the return animation.
            if (isTouchingButton)
                StartAnim(OnClickAnim());

            isTouchingButton = false;
        }

        void StartAnim (IEnumerator anim)
        {
            // Stopping the previous transition first stops two coroutines from fighting over
            // localScale.
            if(transitionAnim != null)
                GameManager.Instance.StopCoroutine(transitionAnim);

            transitionAnim = GameManager.Instance.StartCoroutine(anim);
        }

        #region Animations
        IEnumerator OnTouchAnim ()
        {
            float t = 0;
            float animTime = 0.15f;

            Vector3 startScale = transform.localScale;
            Vector3 endScale = baseScale;
            // With baseScale (1,1,1) the press shape is (1.1, 0.9, 1), a wide and flat squash
            // reached in 0.15 s.
            endScale.x *= 1.1f;
            endScale.y *= 0.9f;

            while(t < animTime)
            {
                t += Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, endScale, UCurve.EaseOut(t / animTime));
                yield return null;
            }

            transitionAnim = null;
        }
        IEnumerator OnClickAnim ()
        {
            float t = 0;
            float animTime = 0.05f;

            Vector3 startScale = transform.localScale;
            Vector3 endScale = baseScale;
            // The click first stretches to (0.75, 1.25, 1) of the rest size in 0.05 s, then eases
            // back to baseScale over 0.15 s.
            endScale.y *= 1.25f;
            endScale.x *= 0.75f;

            while (t < animTime)
            {
                t += Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, endScale, UCurve.EaseOut(t / animTime));
                yield return null;
            }

            t = 0;
            animTime = 0.15f;
            startScale = endScale;
            endScale = baseScale;

            while (t < animTime)
            {
                t += Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, endScale, UCurve.EaseInOut(t / animTime));
                yield return null;
            }

            transitionAnim = null;
        }
        IEnumerator ReturnToDefaultAnim ()
        {
            float t = 0;
            float animTime = 0.15f;

            Vector3 startScale = transform.localScale;
            Vector3 endScale = baseScale;

            while (t < animTime)
            {
                t += Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, endScale, UCurve.EaseInOut(t / animTime));
                yield return null;
            }

            transitionAnim = null;
        }
        IEnumerator PulseAnim ()
        {
            while (true)
            {
                if(transitionAnim == null && !isTouchingButton)
                {
                    // Scale swings between 0.9 and 1.1 of baseScale, one full cycle every 2π
                    // seconds (about 6.3 s).
                    transform.localScale = baseScale * (1 + Mathf.Sin(Time.time) * 0.1f);
                }

                yield return null;
            }
        }
        #endregion

        private void OnDestroy()
        {
            // The transition runs on GameManager, so it would keep writing to this transform after
            // it is destroyed unless it is stopped here.
            if (transitionAnim != null)
                GameManager.Instance.StopCoroutine(transitionAnim);
        }
    }
}
