/*
 * Throws a sprite from the pooled start position to a target point. Setup must run before the
 * effect plays; it sets the sprite, tint, optional outline, travel time and an optional callback.
 * The play routine moves, spins and grows the sprite over the travel time. It then plays a catch
 * sound, spawns a small star burst at the target, invokes the callback and returns itself to the
 * pool.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Lorlara.FX {
    public class FXFromTo : FXAnim {
        public float movementSpeed = 2f;
        public SpriteOutline outlineComp;
        public float rotationAmount = 360f;
        private float animTime;
        private Vector3 endingPos;
        private SpriteRenderer spriteRenderer;
        private Vector3 originalScale;
        private Action onComplete;

        public override void Awake() {
            base.Awake();
            spriteRenderer = GetComponent<SpriteRenderer>();
            originalScale = transform.localScale;
            // The outline is initialised once here so that Setup only has to switch it on or off
            // each time the instance is reused.
            outlineComp.Init();
        }

        public void Setup(Vector3 target, Sprite newSprite, float travelTime, bool addOutline, Color color, Action onComplete = null) {
            spriteRenderer.sprite = newSprite;
            spriteRenderer.color = color;

            // The outline sprite is refreshed only when an outline is wanted; otherwise
            // EnableOutLine(false) hides whatever sprite it held from an earlier use.
            if (addOutline) {
                outlineComp.SetSprite(newSprite);
            }

            outlineComp.EnableOutLine(addOutline);
            animTime = travelTime;
            endingPos = target;
            this.onComplete = onComplete;
        }

        protected override IEnumerator PlayRoutine(Vector3 position) {
            AudioManager.instance.PlaySound(FxClips.ThrowItem);
            // Rotation is reset because a pooled instance keeps the spin from its last flight.
            transform.rotation = Quaternion.identity;
            float t = 0f;

            while (t < animTime) {
                t += Time.deltaTime;
                transform.position = Vector3.Lerp(position, endingPos, UCurve.EaseOut(t / animTime));
                transform.eulerAngles += new Vector3(0f, 0f, rotationAmount) * Time.deltaTime;
                // Scale eases five times faster than movement: with a travel time of 1 s, the
                // scale's easing input reaches 1 at t = 0.2 s, while the position's input only
                // reaches 0.2.
                transform.localScale = originalScale * UCurve.EaseOut((t * 5f) / animTime);
                yield return null;
            }

            AudioManager.instance.PlaySound(FxClips.CatchItem);
            FXPooling.CallFX(FXID.SmallStarBurst, endingPos);
            onComplete?.Invoke();
            CleanUp();
        }
    }
}
