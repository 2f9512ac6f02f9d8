/*
 * A burst of sprites that explodes out from a point, drifts, and then flies to a target one after
 * another, firing a callback when the first one arrives. Awake clones the single child
 * SpriteRenderer to fill the array. Setup must run before Play, or PlayRoutine logs an error and
 * ends. The routine runs explode, rest and fly phases, then calls CleanUp.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Lorlara.FX
{
    public class FXFlyToTarget : FXAnim
    {
        [SerializeField]
        private int numberOfSprites = 10;
        [SerializeField]
        private float explodeVelocity = 15.0f;
        [SerializeField]
        private float explodeAngular = 600;
        [SerializeField]
        private float flyDelay = 0.025f;
        [SerializeField]
        private float explodeDampeningTime = 0.25f;
        [SerializeField]
        private float baseScale = 1.0f;
        [SerializeField]
        private FxClips explosionAudio = FxClips.MAX,
            arriveAtTargetAudio = FxClips.MAX;

        /// <summary>
        /// Built once in Awake; index 0 is the prefab's own renderer, and the rest are clones of
        /// it.
        /// </summary>
        FTTSprite[] sprites;
        Transform target;
        int activeSprites;
        const float explodeTime = 0.25f;
        const float restTime = 0.1f;
        const float flyTime = 0.25f;
        bool slowArrival;

        Action onHitTarget;
        /// <summary>
        /// Persists across plays and limits the arrival sound to once every 0.05 seconds.
        /// </summary>
        float hitTargetAudioCooldown = 0;

        public class FTTSprite
        {
            public SpriteRenderer spriteRender;
            public Transform Transform { get { return spriteRender.transform; } }
            public Vector3 velocity;
            public Vector3 startPos;
            public float angularSpeed;
            public float dampeningTime;

            /// <summary>
            /// Moves the sprite and its startPos by the same velocity, so during the fly phase the
            /// lerp origin keeps drifting. Velocity and spin decay toward zero by
            /// deltaTime/dampeningTime each frame.
            /// </summary>
            public void Explode()
            {
                Transform.position += velocity * Time.deltaTime;
                Transform.Rotate(0.0f, 0.0f, angularSpeed * Time.deltaTime);
                startPos += velocity * Time.deltaTime;
                velocity = Vector3.Lerp(velocity, default, Time.deltaTime / dampeningTime);
                angularSpeed = Mathf.Lerp(angularSpeed, 0, Time.deltaTime / dampeningTime);
            }
        }

        public override void Awake()
        {
            base.Awake();
            SpriteRenderer starterSprite = GetComponentInChildren<SpriteRenderer>();
            sprites = new FTTSprite[numberOfSprites];
            sprites[0] = new FTTSprite { spriteRender = starterSprite };
            for (int i = 1; i < sprites.Length; ++i)
            {
                sprites[i] = new FTTSprite { spriteRender = Instantiate(starterSprite, transform) };
            }
        }

        public void Setup(Transform target, int activeSprites = 0, Action onHitTarget = null, Sprite newSprite = null, bool slowArrival = true)
        {
            this.target = target;
            this.onHitTarget = onHitTarget;
            this.activeSprites = activeSprites;
            this.slowArrival = slowArrival;
            
            // 0 or too many means all sprites; for example, with 10 sprites, a request for 15
            // becomes 10.
            if (activeSprites == 0 || activeSprites > numberOfSprites)
            {
                this.activeSprites = numberOfSprites;
            }

            // The new sprite is applied to every renderer, including inactive ones, and stays for
            // later plays.
            if (newSprite != null)
            {
                foreach (FTTSprite ftt in sprites)
                {
                    ftt.spriteRender.sprite = newSprite;
                }
            }
        }

        protected override IEnumerator PlayRoutine(Vector3 position)
        {
            if (target == null)
            {
                Debug.LogError("Target is null (Have you ran Setup?)", gameObject);
                yield break;
            }

            transform.position = position;

            for (int i = 0; i < sprites.Length; ++i)
            {
                FTTSprite sprite = sprites[i];
                if (i >= activeSprites)
                {
                    sprite.spriteRender.enabled = false;
                }
                else
                {
                    sprite.spriteRender.enabled = true;
                    sprite.dampeningTime = explodeDampeningTime;
                    sprite.Transform.localPosition = default;
                    sprite.Transform.localRotation = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(0f, 360f));
                    // Spin speed is a random value between explodeAngular and twice that, with a
                    // random direction.
                    sprite.angularSpeed = UnityEngine.Random.Range(explodeAngular, explodeAngular * 2);
                    if (UnityEngine.Random.value > 0.5f)
                    {
                        sprite.angularSpeed = -sprite.angularSpeed;
                    }
                    // A random direction in the XY plane, with speed scaled by a random factor
                    // from 0.5 to 1.5 of explodeVelocity.
                    sprite.velocity = new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f, 0).normalized * explodeVelocity * UnityEngine.Random.Range(0.5f, 1.5f);
                }
            }

            AudioManager.instance.PlaySound(explosionAudio, 0, 1, 1);
            float t = 0;

            while (t < explodeTime)
            {
                t += Time.deltaTime;
                float progress = UCurve.EaseOut(t / explodeTime);
                for (int i = 0; i < activeSprites; ++i)
                {
                    FTTSprite sprite = sprites[i];
                    sprite.Explode();
                    sprite.Transform.localScale = Vector3.Lerp(new Vector3(1, 1, 1) * baseScale * 3, new Vector3(1, 1, 1) * baseScale, progress);
                }
                yield return null;
            }

            t = 0.0f;

            while (t < restTime)
            {
                t += Time.deltaTime;
                for (int i = 0; i < activeSprites; ++i)
                {
                    sprites[i].Explode();
                }
                yield return null;
            }


            // Captures the positions after the rest phase as each sprite's flight origin.
            for (int i = 0; i < activeSprites; ++i)
            {
                sprites[i].startPos = sprites[i].Transform.position;
            }

            t = 0.0f;

            bool hitTarget = false;
            // Without slowArrival, the total stagger is capped at 0.75 seconds; for example, 50
            // sprites with flyDelay 0.025 gives min(0.025, 0.015) = 0.015.
            float trueFlyDelay = slowArrival ? flyDelay : Mathf.Min(flyDelay, 0.75f / activeSprites);
            // The phase lasts long enough for the last sprite, which starts late, to reach the
            // target; for example, 10 sprites × 0.025 + 0.25 = 0.5 seconds.
            while (t < flyTime + (trueFlyDelay * activeSprites))
            {
                t += Time.deltaTime;

                if(hitTargetAudioCooldown > 0)
                {
                    hitTargetAudioCooldown -= Time.deltaTime;
                }

                for (int i = 0; i < activeSprites; ++i)
                {
                    if (!sprites[i].spriteRender.enabled)
                    {
                        continue;
                    }
                    sprites[i].Explode();
                    // Sprite i starts i × trueFlyDelay later. Vector3.Lerp clamps its factor, so a
                    // sprite still waiting its turn stays at its drifting startPos.
                    float progress = UCurve.EaseIn((t - (i * trueFlyDelay)) / flyTime);
                    sprites[i].Transform.position = Vector3.Lerp(sprites[i].startPos, target.transform.position, progress);
                    // On arrival, onHitTarget fires once per play, the sound is throttled, and the
                    // sprite is hidden so later frames skip it.
                    if (progress >= 1)
                    {
                        if (!hitTarget)
                        {
                            hitTarget = true;
                            onHitTarget?.Invoke();
                        }

                        if (hitTargetAudioCooldown <= 0)
                        {
                            AudioManager.instance.PlaySound(arriveAtTargetAudio, 0, 1, UnityEngine.Random.Range(0.75f, 1.5f));
                            hitTargetAudioCooldown = 0.05f;
                        }
                        sprites[i].spriteRender.enabled = false;
                    }
                }

                yield return null;
            }

            CleanUp();
        }
    }
}
