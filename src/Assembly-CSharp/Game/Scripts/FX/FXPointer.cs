/*
 * Shows an animated pointer sprite beside a target Transform, which may be a UI Graphic or a 2D
 * sprite. Setup stores the target, direction, delay, scale and outline choice before the pooled
 * play call. PlayRoutine waits out the delay, measures the target to place the pointer at its
 * edge, fades it in, and then loops a squash-and-bounce, adding a pulsing outline to the target
 * after a while. LateUpdate keeps the whole object on the target every frame. Stop is the only
 * exit from the loop: it runs AnimOut, which removes the outline, fades the pointer and returns it
 * to the pool.
 */
using System.Collections;
using Lorlara.Characters;
using Lorlara.Sprites;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara.FX {
    public class FXPointer : FXAnim {
        /// <summary>
        /// Distance from the target's centre to the pointer, in this object's local units; set by
        /// the two CalculateOffset methods and then multiplied by scale in PlayRoutine.
        /// </summary>
        private float offset;
        private OctDir dir;
        private SpriteOutline srOutline;
        private Outline uiOutline;
        private Transform target;
        private SpriteRenderer pointer;
        private float scale;
        private Coroutine pointerAnimCache;
        private SpriteRenderer targetSr;
        private Graphic targetUi;
        /// <summary>
        /// Reused buffer for RectTransform.GetWorldCorners, which fills it with the bottom-left,
        /// top-left, top-right and bottom-right corners in that order.
        /// </summary>
        private Vector3[] fourCornerRef = new Vector3[4];
        /// <summary>
        /// Set by Stop so that a second Stop is ignored and so that outline changes stop during the
        /// fade; PlayRoutine clears it on each new play.
        /// </summary>
        private bool isAnimatingOut;
        private float currentOutlineMagnitude;
        private float delay;
        private bool allowOutline;

        /// <summary>
        /// The pointer art is the first SpriteRenderer found on this object or its children; it is
        /// moved and scaled as a child, while this object follows the target and holds the
        /// rotation.
        /// </summary>
        public override void Awake() {
            base.Awake();
            pointer = GetComponentInChildren<SpriteRenderer>();
        }

        public void Setup(Transform target, OctDir dir = OctDir.UpLeft, float delay = 0f, bool outline = true, float scale = 1f, bool overlay = true) {
            this.dir = dir;
            this.target = target;
            this.scale = scale;
            gameObject.SetActive(true);
            // The object is activated here, but the pointer stays hidden until PlayRoutine has
            // measured the target and placed it.
            pointer.enabled = false;
            this.delay = delay;
            allowOutline = outline;
            // Local scale is set to the requested value and then corrected by RescaleToGlobal to
            // cancel any parent scaling.
            transform.localScale = new Vector3(1f, 1f, 1f) * scale;
            RescaleToGlobal();
            // With overlay on, sorting order 9000 draws the pointer above renderers with a lower
            // order in its sorting layer; otherwise it uses 0.
            pointer.sortingOrder = (overlay ? 9000 : 0);
            // Rotating this object about the target carries the pointer child around it, since the
            // child sits on the local y axis.
            transform.rotation = GetDirRotation(dir);
        }

        public void Stop() {
            if (isAnimatingOut) {
                return;
            }

            isAnimatingOut = true;

            // AnimOut is started on the pool's MonoBehaviour, which is also where the stored play
            // routine is stopped.
            if (routineCache != null) {
                FXPooling.instance.StopCoroutine(routineCache);
            }

            FXPooling.instance.StartCoroutine(AnimOut());
        }

        /// <summary>
        /// Maps the eight directions to z rotations in clockwise 45-degree steps, with Up at 0 and
        /// UpLeft at -315; any other value gives no rotation.
        /// </summary>
        private Quaternion GetDirRotation(OctDir dir) {
            switch (dir) {
                case OctDir.Up:
                    return Quaternion.Euler(0f, 0f, 0f);
                case OctDir.UpRight:
                    return Quaternion.Euler(0f, 0f, -45f);
                case OctDir.Right:
                    return Quaternion.Euler(0f, 0f, -90f);
                case OctDir.DownRight:
                    return Quaternion.Euler(0f, 0f, -135f);
                case OctDir.Down:
                    return Quaternion.Euler(0f, 0f, -180f);
                case OctDir.DownLeft:
                    return Quaternion.Euler(0f, 0f, -225f);
                case OctDir.Left:
                    return Quaternion.Euler(0f, 0f, -270f);
                case OctDir.UpLeft:
                    return Quaternion.Euler(0f, 0f, -315f);
                default:
                    return Quaternion.identity;
            }
        }

        private Vector3 GetDirNormal(OctDir dir) {
            switch (dir) {
                case OctDir.Up:
                    return new Vector3(0f, 1f, 0f);
                case OctDir.UpRight:
                    return new Vector3(0.5f, 0.5f, 0f);
                case OctDir.Right:
                    return new Vector3(1f, 0f, 0f);
                case OctDir.DownRight:
                    return new Vector3(-0.5f, 0.5f, 0f);
                case OctDir.Down:
                    return new Vector3(0f, -1f, 0f);
                case OctDir.DownLeft:
                    return new Vector3(-0.5f, -0.5f, 0f);
                case OctDir.Left:
                    return new Vector3(-0.5f, 0f, 0f);
                case OctDir.UpLeft:
                    return new Vector3(-0.5f, 0.5f, 0f);
                default:
                    return new Vector3();
            }
        }

        /// <summary>
        /// Looks for a UI Graphic on the target, then among its children; returns false when there
        /// is none so that PlayRoutine can try sprites instead.
        /// </summary>
        private bool CalculateOffsetFromGraphic() {
            Graphic renderer = target.GetComponent<Graphic>();

            if (renderer == null) {
                renderer = target.GetComponentInChildren<Graphic>();
            }

            if (renderer == null) {
                return false;
            }

            targetUi = renderer;
            renderer.rectTransform.GetWorldCorners(fourCornerRef);
            // Takes the smaller of the rect's world width (bottom-right x minus bottom-left x) and
            // height (top-left y minus bottom-left y), so a 200 by 80 rect gives 80.
            offset = Mathf.Min((fourCornerRef[3].x - fourCornerRef[0].x), (fourCornerRef[1].y - fourCornerRef[0].y));
            Camera cam = GameManager.Instance.MainCamera;
            transform.position = target.position;
            // The pointer is placed that far to the right in world space and the distance is read
            // back from its localPosition, which converts it into this object's rotated and scaled
            // local units; for UI, half of that distance is kept.
            pointer.transform.position = (transform.position + (new Vector3(1f, 0f, 0f) * offset));
            offset = pointer.transform.localPosition.magnitude * 0.5f;
            return true;
        }

        /// <summary>
        /// Finds a renderer in this order: an AdvancedSprite on the target or its children, the
        /// default worker's sprite of a Station, a Sheep's sprite, and finally a plain
        /// SpriteRenderer on the target itself; returns false only when all of these fail.
        /// </summary>
        private bool CalculateOffsetFromSprite() {
            AdvancedSprite animator = null;
            animator = target.GetComponent<AdvancedSprite>();

            if (animator == null) {
                animator = target.GetComponentInChildren<AdvancedSprite>();
            }

            if (animator == null) {
                Station station = target.GetComponent<Station>();

                if (station == null) {
                    station = target.GetComponentInChildren<Station>();
                }

                if (station != null) {
                    animator = station.DefaultWorker.Sprite;
                }
            }

            if (animator == null) {
                Sheep sheep = target.GetComponent<Sheep>();

                if (sheep == null) {
                    sheep = target.GetComponentInChildren<Sheep>();
                }

                if (sheep != null) {
                    animator = sheep.Sprite;
                }
            }

            SpriteRenderer renderer = null;

            if (animator == null) {
                renderer = target.GetComponent<SpriteRenderer>();

                if (renderer == null) {
                    return false;
                }
            } else {
                renderer = animator.Renderer;
            }

            targetSr = renderer;
            // Uses the smaller half-extent of the world bounds, so a sprite 2 units wide and 3
            // tall gives 1; unlike the UI path, the full local distance is kept.
            offset = Mathf.Abs(Mathf.Min(renderer.bounds.extents.x, renderer.bounds.extents.y));
            Camera cam = GameManager.Instance.MainCamera;
            transform.position = target.position;
            pointer.transform.position = transform.position + (new Vector3(1f, 0f, 0f) * offset);
            offset = pointer.transform.localPosition.magnitude;
            return true;
        }

        /// <summary>
        /// Runs after other updates so the pointer stays on a moving target, and copies the
        /// target's current sprite frame into the outline this class added.
        /// </summary>
        private void LateUpdate() {
            transform.position = target.position;

            if (srOutline != null && targetSr != null && targetSr.sprite != null) {
                srOutline.SetSprite(targetSr.sprite);
            }
        }

        protected override IEnumerator PlayRoutine(Vector3 position) {
            // Per-play state is reset here because pooled instances are reused.
            currentOutlineMagnitude = 0f;
            isAnimatingOut = false;
            targetUi = null;
            targetSr = null;

            // The delay counts down the stored field frame by frame, so it is used up; a later
            // play has no delay unless Setup sets one again.
            if (delay > 0f) {
                while (delay > 0f) {
                    delay -= Time.deltaTime;
                    yield return null;
                }
            }

            // UI graphics are tried first; if there are none, one frame passes before the sprite
            // search. If both fail, the error is logged and the routine continues.
            if (!CalculateOffsetFromGraphic()) {
                yield return null;
                if (!CalculateOffsetFromSprite()) {
                    Debug.LogError("Failed to find 2D Renderer for Target " + target.name, target);
                }
            }

            // For example, an offset of 0.5 with scale 2 puts the pointer 1 local unit below the
            // centre.
            offset *= scale;
            yield return null;
            pointer.enabled = true;
            pointer.transform.localPosition = new Vector3(0f, -offset, 0f);
            float t = 0f;
            float animTime = .25f;
            // Fades in over 0.25 s while shrinking from 1.5 to normal size, and grows the outline
            // magnitude from 0 to 1 at the same time.
            Vector3 startScale = new Vector3(1f, 1f, 1f) * 1.5f;
            Vector3 endScale = new Vector3(1f, 1f, 1f);

            while (t < animTime) {
                t += Time.deltaTime;
                float progress = UCurve.EaseOut(t / animTime);
                pointer.transform.localScale = Vector3.Lerp(startScale, endScale, progress);
                pointer.color = new Color(1f, 1f, 1f, progress);
                SetOutlineMagnitude(progress);
                RescaleToGlobal();
                yield return null;
            }

            yield return new WaitForSeconds(0.15f);
            int addOutlineCount = 0;
            animTime = .15f;

            // Endless loop of two bounces followed by a 2 s pause; only Stop ends it. Each bounce
            // stretches the pointer tall at y 0 while an outline pulse starts beside it, squashes
            // it wide for 0.05 s, and drops it back to -offset at normal size.
            while (true) {
                for (int i = 0; i < 2; i++) {
                    yield return SquashAndMoveAnim(0f, new Vector3(.75f, 1.25f, 1f), UCurve.Curve.In);
                    FXPooling.instance.StartCoroutine(PulseOutline());
                    yield return SquashAndMoveAnim(0f, new Vector3(1.2f, .8f, 1f), UCurve.Curve.Flat, 0.05f);
                    yield return SquashAndMoveAnim(-offset, new Vector3(1f, 1f, 1f), UCurve.Curve.Out);
                }

                yield return new WaitForSeconds(2f);
                addOutlineCount++;

                // The outline is added after the second pause, only when Setup allowed it and no
                // outline is held yet; once one is added, later rounds skip this step.
                if (allowOutline && addOutlineCount >= 2 && srOutline == null && uiOutline == null) {
                    yield return AddOutline();
                }
            }
        }

        /// <summary>
        /// Eases the pointer from its current local scale and position to endScale and local y
        /// endOffset over animTime (0.1 s by default), keeping x. The position is lerped as a
        /// Vector2, so the local z becomes 0.
        /// </summary>
        private IEnumerator SquashAndMoveAnim(float endOffset, Vector3 endScale, UCurve.Curve animCurve, float animTime = 0.1f) {
            float t = 0f;
            Vector3 startScale = pointer.transform.localScale;
            Vector3 startPos = pointer.transform.localPosition;
            Vector3 endPos = startPos;
            endPos.y = endOffset;

            while (t < animTime) {
                t += Time.deltaTime;
                float progress = UCurve.Ease(animCurve, t / animTime);
                pointer.transform.localScale = Vector3.Lerp(startScale, endScale, progress);
                pointer.transform.localPosition = Vector2.Lerp(startPos, endPos, progress);
                RescaleToGlobal();
                yield return null;
            }
        }

        /// <summary>
        /// Adds an Outline to the target's UI Graphic when it has none; failing that, adds a
        /// SpriteOutline to the target's sprite when it has none. Then eases the magnitude from 0
        /// to 1 over 0.15 s.
        /// </summary>
        private IEnumerator AddOutline() {
            if (targetUi != null && targetUi.gameObject.GetComponent<Outline>() == null) {
                uiOutline = targetUi.gameObject.AddComponent<Outline>();
                uiOutline.effectColor = new Color(0.6509804f, 0.654902f, 0.7372549f, 1f);
            } else if (targetSr != null && targetSr.gameObject.GetComponent<SpriteOutline>() == null) {
                srOutline = targetSr.gameObject.AddComponent<SpriteOutline>();
                srOutline.outlineColour = new Color(0.38431373f, 0.39215687f, 0.5529412f, 1f);
                srOutline.Init();
            }

            float t = 0f;
            float animTime = 0.15f;

            while (t < animTime) {
                t += Time.deltaTime;
                SetOutlineMagnitude(UCurve.EaseInOut(t / animTime));
                yield return null;
            }
        }

        /// <summary>
        /// Raises the outline magnitude from 1 to 2 and back again, 0.1 s each way; it runs on the
        /// pool object alongside the bounce.
        /// </summary>
        private IEnumerator PulseOutline() {
            float t = 0f;
            float animTime = 0.1f;

            while (t < animTime) {
                t += Time.deltaTime;
                SetOutlineMagnitude(Mathf.Lerp(1f, 2f, UCurve.EaseIn(t / animTime)));
                yield return null;
            }

            t = 0f;

            while (t < animTime) {
                t += Time.deltaTime;
                SetOutlineMagnitude(Mathf.Lerp(2f, 1f, UCurve.EaseOut(t / animTime)));
                yield return null;
            }
        }

        /// <summary>
        /// A UI Outline is destroyed and a SpriteOutline runs its own CleanUp before the pointer
        /// alpha falls from 1 to 0 over 0.15 s and the object returns to the pool.
        /// </summary>
        private IEnumerator AnimOut() {
            float t = 0f;
            float animTime = .15f;

            if (uiOutline != null) {
                UnityEngine.Object.Destroy(uiOutline);
            }

            if (srOutline != null) {
                srOutline.CleanUp();
            }

            while (t < animTime) {
                t += Time.deltaTime;
                float progress = UCurve.EaseIn(t / animTime);
                pointer.color = new Color(1f, 1f, 1f, 1f - progress);
                yield return null;
            }

            CleanUp();
        }

        /// <summary>
        /// Under any parent other than the pool root, divides local x and y scale by the world
        /// scale: local 1 under a parent of scale 2 gives a lossy scale of 2, so local becomes 0.5.
        /// Once corrected, the lossy scale is 1 and repeat calls change nothing.
        /// </summary>
        private void RescaleToGlobal() {
            if (transform.parent == FXPooling.instance.PoolRoot.transform) {
                return;
            }

            Vector3 scale = transform.lossyScale;
            scale.x = 1f / scale.x;
            scale.y = 1f / scale.y;
            transform.localScale = Vector3.Scale(transform.localScale, scale);
        }

        /// <summary>
        /// A magnitude of 1 is the resting size: UI outlines get an effect distance of 4.2 per axis
        /// times mag, and sprite outlines get 0.15 times mag, unclamped, so the pulse's 2 gives
        /// 0.3. Calls are ignored during the fade-out unless ignoreAnimOut is true.
        /// </summary>
        private void SetOutlineMagnitude(float mag, bool ignoreAnimOut = false) {
            if (!ignoreAnimOut && isAnimatingOut) {
                return;
            }

            if (uiOutline != null) {
                uiOutline.effectDistance = new Vector2(1f, 1f) * 4.2f * mag;
            } else if (srOutline != null) {
                srOutline.ChangeOutlineSize(Mathf.LerpUnclamped(0f, 0.15f, mag));
            }

            currentOutlineMagnitude = mag;
        }
    }
}
