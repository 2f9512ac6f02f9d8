/*
 * Plays sprite frames in a loop, forward or ping-pong, on the base renderer or on a second
 * renderer passed by subclasses, with one coroutine per layer. Setup builds the wait objects and
 * picks the random delays once per instance. Begin shows the first default frame and starts the
 * loop if requested. Animate replaces the running coroutine for its layer. Each loop waits the
 * frame time and adds an extra random pause at the start of each base-layer cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Sprites;

namespace Lorlara.Sprites
{
    public class AnimatedSprite : SimpleSprite
    {
        [SerializeField]
        [Tooltip("Seconds between frame change.")]
        private float animateSpeed = 0.5f;

        [SerializeField]
        [Tooltip("Random range between 0 and x to start the animation cycle.")]
        private float startDelay;

        private float defaultStartDelay;

        [Tooltip("Does the animation start on Start")]
        public bool animateOnStart = true;

        [SerializeField]
        [Tooltip("Play animation in reverse once finished.")]
        private bool pingPong;

        [SerializeField]
        [Tooltip("Random offset to un-syncing with cloned sprites.")]
        private bool startOffset;

        public Sprite[] defaultState = null;

        public Coroutine baseLayerCoroutine;
        private Coroutine secondLayerCoroutine;

        private WaitForSeconds waitForAnimationSpeed;
        private WaitForSeconds waitStartDelay;
        private WaitForSeconds waitForOffset;



        [HideInInspector]
        public bool animationRunning = false;

        /// <summary>
        /// Frame time is clamped to at least 0.001 seconds. The start delay is a random value from
        /// 0 to startDelay, and the offset wait is a random value from 0.2 to 1 times the frame
        /// time; for example, 0.5 gives 0.1 to 0.5 seconds. Both are fixed for the life of this
        /// instance.
        /// </summary>
        protected override void Setup()
        {
            if (animateSpeed < 0.001f)
            {
                Debug.LogWarning("Animate Speed is too short on this sprite.");
                animateSpeed = 0.001f;
            }

            waitForAnimationSpeed = new WaitForSeconds(animateSpeed);
            waitStartDelay = new WaitForSeconds(Random.Range(0f, startDelay * 100f)/100);
            waitForOffset = new WaitForSeconds(Random.Range((animateSpeed * 0.2f * 100f), animateSpeed * 100f)/100);
            
            base.Setup();

        }

        protected override void Begin()
        {
            base.Begin();
            defaultStartDelay = startDelay;
            if (defaultState.Length >= 1)
            {
                baseLayer.sprite = defaultState[0];
            }
            if (defaultState.Length > 1 && animateOnStart)
            {
                Animate(defaultState);
            }
        }

        /// <summary>
        /// A null layer means the base layer. A new call always replaces the existing coroutine for
        /// that layer. On the second layer the previous sprite is blanked, and defaultState is
        /// never started there.
        /// </summary>
        protected void Animate(Sprite[] frames, SpriteRenderer layer = null)
        {
            animationRunning = true;

            if (layer == null)
            {
                layer = baseLayer;
            }

            if (frames.Length == 0)
            {
                Debug.LogWarning("Can't animate with no frames.");
                return;
            }

            if (layer == baseLayer)
            {
                if (baseLayerCoroutine != null)
                {
                    StopCoroutine(baseLayerCoroutine);
                }
                baseLayerCoroutine = StartCoroutine(Animation(frames, layer));
                startDelay = defaultStartDelay;
            }
            else
            {
                if (secondLayerCoroutine != null)
                {
                    layer.sprite = null;
                    StopCoroutine(secondLayerCoroutine);
                }

                if(frames != defaultState)
                { 
                    secondLayerCoroutine = StartCoroutine(Animation(frames, layer));
                }

            }

        }

        /// <summary>
        /// Stops both layers where they are and clears animationRunning; nothing is resumed until
        /// Animate is called again.
        /// </summary>
        protected void PauseAnimation()
        {
            if (animationRunning)
            {
                if (baseLayerCoroutine != null)
                {
                    StopCoroutine(baseLayerCoroutine);
                }
                if (secondLayerCoroutine != null)
                {
                    StopCoroutine(secondLayerCoroutine);
                }
            }
            animationRunning = false;
        }

        /// <summary>
        /// With startOffset, the loop begins on a random frame after the offset wait, so copies of
        /// the same sprite don't run in step. A single frame is shown once and the coroutine ends.
        /// </summary>
        private IEnumerator Animation(Sprite[] frames, SpriteRenderer layer)
        {
            int index = 0;

            if (startOffset)
            {
                index = Random.Range(0, frames.Length);
                layer.sprite = frames[index];
                yield return waitForOffset;
            }
            else
            {
                layer.sprite = frames[index];
            }
            
            if (frames.Length == 1)
            {
                yield break;
            }

            bool animatingForward = true;

            while (true)
            {
                yield return waitForAnimationSpeed;
                // The check runs after the wait and before the step, so on the base layer frame 0
                // stays up for the frame time plus the random start delay at each cycle.
                if (index == 0 && startDelay > 0 && layer == baseLayer)
                {
                    yield return waitStartDelay;
                }

                index += animatingForward ? 1 : -1;

                // With 4 frames, ping-pong plays 0 1 2 3 2 1 0 1 and so on, bouncing off both
                // ends, while a plain loop goes from 3 back to 0.
                if (index == frames.Length)
                {
                    index = pingPong ? index - 2 : 0;
                    animatingForward = !pingPong;
                }
                if (index == -1)
                {
                    index = 1;
                    animatingForward = true;
                }
                layer.sprite = frames[index];
            }
        }
    }
}
