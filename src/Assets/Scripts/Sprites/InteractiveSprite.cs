/*
 * Animated sprite that plays its defaultState frames in response to Interact, in one of three
 * modes chosen by runType. Toggle starts or pauses the loop, Timed runs it for animateTime seconds
 * through SpriteTimer, and OneShot plays one full cycle, optionally with a sound, then rests on
 * the first frame. Timed and OneShot ignore Interact while the animation is already running.
 */
using System.Collections;
using UnityEngine;

namespace Lorlara.Sprites {
    public class InteractiveSprite : AnimatedSprite, IInteractable {
        [SerializeField, Tooltip("How the sprite will run when interacted with")]
        SpriteRunType runType;
        [SerializeField, Tooltip("Seconds the animation will run for")]
        float animateTime = 1;
        Coroutine timerRoutine;
        WaitForSeconds timer;
        [SerializeField]
        bool playSoundWithAnimation;
        [SerializeField]
        FxClips sound;

        /// <summary>
        /// Turns off animateOnStart before the base setup runs and caches the wait, so animateTime
        /// is read only here and later changes to it have no effect.
        /// </summary>
        protected override void Setup() {
            animateOnStart = false;
            timer = new WaitForSeconds(animateTime);
            base.Setup();
        }
        public void Interact() {
            switch (runType) {
                case SpriteRunType.Toggle:
                    ToggleAnimationState();
                    break;
                case SpriteRunType.Timed:
                    if (!animationRunning) {
                        OneShotTimed();
                    }
                    break;
                case SpriteRunType.OneShot:
                    if (!animationRunning) {
                        StartCoroutine(OneShot());
                    }
                    break;
            }
        }
        /// <summary>
        /// Stops any earlier timer first so that only one SpriteTimer can pause the animation.
        /// </summary>
        protected virtual void OneShotTimed() {
            if (timerRoutine != null) {
                StopCoroutine(timerRoutine);
            }
            timerRoutine = StartCoroutine(SpriteTimer());
        }

        protected virtual IEnumerator OneShot() {
            // start animation and wait till end
            Animate(defaultState);
            // The sound plays only while some camera can see the renderer.
            if (playSoundWithAnimation && GetComponent<Renderer>().isVisible) {
                AudioManager.instance.PlaySound(sound, 0, 1, 1);
            }
            // With frames A, B, C it waits until C is shown, then until C is replaced, which marks
            // the end of a cycle; with a single frame it pauses at once.
            if (defaultState.Length >1) {
                // wait until it starts
                while (baseLayer.sprite != defaultState[(defaultState.Length - 1)]) {
                    yield return null;
                }
                // wait till it's finished
                while (baseLayer.sprite == defaultState[(defaultState.Length - 1)]) {
                    yield return null;
                }
            }
            PauseAnimation();
            // set back to first frame
            baseLayer.sprite = defaultState[0];
        }

        protected virtual void ToggleAnimationState() {
            if (animationRunning) {
                PauseAnimation();
            } else {
                Animate(defaultState);
            }
        }
        /// <summary>
        /// Starts the loop, waits the cached animateTime, then pauses on whatever frame is showing.
        /// </summary>
        protected IEnumerator SpriteTimer() {
            Animate(defaultState);
            yield return timer;
            PauseAnimation();
        }
    }
}
