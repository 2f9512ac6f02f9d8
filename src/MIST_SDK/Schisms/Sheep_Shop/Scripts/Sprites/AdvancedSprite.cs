/*
 * Extends the frame animator with an optional second sprite layer, named states that swap frames
 * on either layer, and a squash-and-stretch bounce. Setup finds the second layer on the first
 * child, draws it one sorting step above the base layer and starts its default frames. ChangeState
 * picks frames for both layers from the default arrays or from the matching custom stage, and
 * sends them to the inherited Animate. The bounce coroutine scales from the current scale and ends
 * at the scale recorded in Setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara.Sprites
{
    public class AdvancedSprite : AnimatedSprite
    {
        [SerializeField] protected Sprite[] defaultStateSecondLayer = null;

        [SerializeField] private SpriteType spriteType;

        [SerializeField] private SpriteStage[] customStates = null;

        /// <summary>
        /// The renderer on this object, exposed through Renderer; the animations themselves draw
        /// through the inherited baseLayer.
        /// </summary>
        private SpriteRenderer firstLayer;
        private SpriteRenderer secondLayer;

        private SpriteState currentState;

        /// <summary>
        /// Recorded in Setup as the scale every bounce ends on, so an interrupted bounce still
        /// settles back to it.
        /// </summary>
        private Vector3 baseScale;

        private Coroutine bounceCache;

        public SpriteRenderer Renderer
        {
            get 
            {
                return firstLayer;
            } 
        }


        protected override void Setup()
        {
            base.Setup();
            firstLayer = GetComponent<SpriteRenderer>();
            baseScale = transform.localScale;

            // A custom stage with no frames on either layer disables the whole component; this is
            // logged and does not throw.
            type = spriteType;
            foreach (var stage in customStates)
            {
                if (stage.BaseLayerFrames.Length == 0 && stage.SecondLayerFrames.Length == 0)
                {
                    Debug.Log("Empty stage: " + stage.State);
                    this.enabled = false;
                }
            }

            if (transform.childCount > 0)
            {
                // Only the first child is checked, and only when it has a SpriteRenderer;
                // otherwise secondLayer stays null and every second-layer step is skipped.
                secondLayer = transform.GetChild(0).GetComponent<SpriteRenderer>();
                if (secondLayer)
                {
                    secondLayer.sortingOrder = baseLayer.sortingOrder + 1;
                    if (defaultStateSecondLayer.Length >= 1)
                    {
                        secondLayer.sprite = defaultStateSecondLayer[0];
                    }
                    if (defaultStateSecondLayer.Length > 1)
                    {
                        Animate(defaultStateSecondLayer, secondLayer);
                    }

                    secondLayer.sortingOrder = baseLayer.sortingOrder + 1;
                }
            }
        }

        /// <summary>
        /// Requests for the current state are ignored. currentState starts at the enum's default
        /// value, so asking for that value before any other change does nothing.
        /// </summary>
        public void ChangeState(SpriteState state)
        {
            if (state == currentState)
            {
                return;
            }

            currentState = state;

            if (state == SpriteState.Normal)
            {
                Animate(defaultState);
                if( defaultStateSecondLayer.Length > 0 && secondLayer)
                {
                    Animate(defaultStateSecondLayer, secondLayer);
                }
                else if(secondLayer)
                {
                    // Animate gives the second layer no new coroutine when passed defaultState; it
                    // stops any running one and blanks the layer if one was running.
                    Animate(defaultState, secondLayer);
                }
            }
            else
            {
                // The first stage whose state matches is used; a layer whose frame list is empty
                // keeps its current animation.
                for (int i = 0; i < customStates.Length; i++)
                {
                    if (customStates[i].State == state)
                    {
                        if (customStates[i].BaseLayerFrames.Length > 0)
                        {
                            Animate(customStates[i].BaseLayerFrames);
                        }
                        if (customStates[i].SecondLayerFrames.Length > 0 && secondLayer)
                        {
                            Animate(customStates[i].SecondLayerFrames, secondLayer);
                        }

                        return;
                        
                    }
                }
                // currentState has already been updated, so a repeated request for this missing
                // state returns early and logs nothing.
                Debug.LogError(string.Format("The sprite {0} (type: {1}) doesn't contain the state: {2}.", gameObject.name, spriteType, state));
            }
        }

        public void PlayBounceEffect()
        {
            PlayBounceEffect(0.3f, 0.25f);       
        }

        /// <summary>
        /// Starting a bounce stops any bounce in progress, so bounces never overlap on the
        /// transform.
        /// </summary>
        public void PlayBounceEffect(float bounceTime, float magnitude)
        {
            if (bounceCache != null)
            {
                StopCoroutine(bounceCache);
            }
            bounceCache = StartCoroutine(BounceRoutine(bounceTime, magnitude));
        }

        /// <summary>
        /// Three equal phases follow. The sprite widens and flattens, then narrows and stretches,
        /// then returns to baseScale. With the defaults of 0.3 and 0.25, each phase lasts 0.1
        /// seconds: x goes to 1.25 times base and y to 0.75 times base, then the reverse, then back
        /// to base.
        /// </summary>
        IEnumerator BounceRoutine(float bounceTime, float magnitude)
        {
            float t = 0;
            float animTime = bounceTime / 3;
            
            Vector3 startScale = transform.localScale;

            Vector3 endScale = baseScale;
            endScale.x *= (1 + magnitude);
            endScale.y *= (1 - magnitude);
            
            while (t < animTime)
            {
                t += Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, endScale, UCurve.EaseInOut(t/animTime));
                yield return null;
            }

            t = 0;
            startScale = transform.localScale;

            endScale = baseScale;
            endScale.x *= (1- magnitude);
            endScale.y *= (1+ magnitude);

            while (t < animTime)
            {
                t += Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, endScale, UCurve.EaseInOut(t/animTime));
                yield return null;
            }

            t = 0;
            startScale = transform.localScale;

            endScale = baseScale;

            while (t < animTime)
            {
                t += Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, endScale, UCurve.EaseInOut(t/animTime));
                yield return null;
            }
        }
    }
}
