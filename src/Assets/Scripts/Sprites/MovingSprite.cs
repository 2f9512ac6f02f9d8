/*
 * Animated sprite that drifts at a set velocity, then hides, waits a random delay and jumps back
 * to where it started, repeating forever. Travel moves it for disableAfter seconds and then starts
 * Reset, and Reset starts a new Travel, so each coroutine hands over to the next and only one runs
 * at a time. A zero velocity turns off the movement, and resetOnStart begins with the hidden wait
 * instead of moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Lorlara.Sprites
{
    public class MovingSprite : AnimatedSprite
    {
        [SerializeField]
        Vector3 velocity = Vector3.zero;
        [SerializeField]
        float disableAfter = 20;
        [SerializeField]
        float minResetTime = 1;
        [SerializeField]
        float maxResetTime = 5;
        [SerializeField, Tooltip("If true, won't disable until the end of the animation.")]
        bool finishAnimationBeforeDisable;
        public bool resetOnStart;
        Vector3 resetPosition;

        protected override void Setup()
        {
            base.Setup();
            // The world position at setup is the point every cycle returns to.
            resetPosition = transform.position;
            // Clamps the delay range so it is never negative and max is never below min.
            if (minResetTime < 0)
            {
                minResetTime = 0;
            }
            if (maxResetTime < minResetTime)
            {
                maxResetTime = minResetTime;
            }
        }
        protected override void Begin()
        {
            base.Begin();
            if (velocity != Vector3.zero)
            {
                if (!resetOnStart)
                {
                    StartCoroutine(Travel());
                }
                else
                {
                    // Float Random.Range over 100 times the limits, then divided by 100: min 1 and
                    // max 5 give a delay between 1 and 5 seconds.
                    StartCoroutine(Reset(new WaitForSeconds(Random.Range(minResetTime * 100, maxResetTime * 100) / 100)));
                }
            }
        }
        IEnumerator Travel()
        {
            float timer = 0;
            // A new random delay is picked at the start of each trip and used by the Reset that
            // follows it.
            WaitForSeconds wait = new WaitForSeconds(Random.Range(minResetTime * 100, maxResetTime * 100) / 100);
            while (timer < disableAfter)
            {
                // Translate moves along the object's own local axes by default, and scaling by
                // frame time makes velocity units per second.
                transform.Translate(velocity * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }

            // Waits for the end of the current animation cycle, as a one-shot does, so the sprite
            // does not vanish mid-cycle.
            if (finishAnimationBeforeDisable && defaultState.Length > 1)
            {
                // wait until it starts
                while (baseLayer.sprite != defaultState[(defaultState.Length - 1)])
                {
                    yield return null;
                }
                // wait till it's finished
                while (baseLayer.sprite == defaultState[(defaultState.Length - 1)])
                {
                    yield return null;
                }
            }

            StartCoroutine(Reset(wait));
        }

        IEnumerator Reset(WaitForSeconds wait)
        {
            baseLayer.enabled = false;
            yield return wait;
            transform.position = resetPosition;
            // Restarts the animation from defaultState before the sprite is shown again.
            Animate(defaultState);
            baseLayer.enabled = true;
            StartCoroutine(Travel());
        }
    }
}
