/*
 * Pans the camera with a one-finger drag and can glide it to a target over a set time. Update does
 * nothing while the game is paused. Otherwise it reads touch when allowed, rescales the pan speed
 * from the PinchAndZoom camera size, and advances any active glide. MoveToTarget and
 * StopMovingToTarget share the glide state, and a glide started with allowInterruption is
 * cancelled by a drag. Awake stores the component in the static instance, so the last one to wake
 * is the one other code reaches.
 */
using UnityEngine;

namespace Lorlara
{
    public class CameraMovement : MonoBehaviour
    {
        public bool enableTouchInput = true;
        public float movementSpeed = 1;
        public float touchDeadZone = 0.5f;

        /// <summary>
        /// With both flags true the movement is negated, so dragging a finger right moves the
        /// camera left.
        /// </summary>
        public bool invertX = true, invertY = true;

        /// <summary>
        /// Set by AllowMovement. When false, touches are not read at all, so they can neither pan
        /// nor interrupt a glide.
        /// </summary>
        bool allow = true;

        [Header("Pinch and Zoom Intergration")]
        public PinchAndZoom pinchAndZoom;

        public bool scaleSpeedWithZoom = true;
        public float minSpeed = 1, maxSpeed = 2;

        float originalMovSpeed;

        [Header("Mouse Input")]
        public bool enableMouseInput = true;
        private Vector3 previousMousePosition = Vector3.zero;

        void Awake()
        {
            originalMovSpeed = movementSpeed;
            instance = this;
            if (scaleSpeedWithZoom && pinchAndZoom != null)
            {
                movementSpeed = Mathf.Clamp(movementSpeed, pinchAndZoom.minCameraSize, pinchAndZoom.maxCameraSize);
            }
        }

        bool isMovingToTarget, inputInterruptMoving;
        Vector3 startingPos;
        Vector3 target;
        float timeToMove;

        float lerpRange;

        // Update is called once per frame
        void Update()
        {
            if (GameManager.Instance.Paused)
            {
                return;
            }

            if (allow)
            {
                CalculateTouchInput();
            }

            if (scaleSpeedWithZoom)
            {
                PinchAndZoomIntergration();
            }

            if (isMovingToTarget)
            {
                LerpCamera();
            }
        }

        void CalculateTouchInput()
        {
            // Requiring exactly one touch keeps a two-finger pinch from also panning.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Moved)
                {
                    // The dead zone is compared to the pixel delta since the last touch update.
                    if (touch.deltaPosition.magnitude > touchDeadZone)
                    {
                        if (enableTouchInput)
                        {
                            // Scales the touch delta by the ratio of frame time to touch time. For
                            // example, 10 pixels over 0.032 s in a 0.016 s frame becomes 5, which
                            // MoveCamera then multiplies by the speed and deltaTime.
                            MoveCamera(touch.deltaPosition * Time.deltaTime / touch.deltaTime);
                        }

                        // The interrupt happens even when enableTouchInput is false, as long as
                        // the drag passes the dead zone.
                        if (inputInterruptMoving)
                        {
                            StopMovingToTarget();
                        }
                    }
                }
            }
        }

        void PinchAndZoomIntergration()
        {
            if (pinchAndZoom == null)
            {
                Debug.LogError("No pinch and zoom component was found on " + gameObject.name);
                return;
            }

            // Maps the camera size onto 0 to 1 across the zoom range. For example, with min 1, max
            // 8 and size 4.5: 3.5 / 7 = 0.5, giving a speed halfway between minSpeed and maxSpeed.
            // Mathf.Lerp clamps the fraction.
            float camSize = pinchAndZoom.cam.orthographicSize - pinchAndZoom.minCameraSize;
            float maxZoom = pinchAndZoom.maxCameraSize - pinchAndZoom.minCameraSize;
            float percent = camSize / maxZoom;

            movementSpeed = Mathf.Lerp(minSpeed, maxSpeed, percent);
        }

        void MoveCamera(Vector3 newDirection)
        {
            if (invertX)
            {
                newDirection.x = -newDirection.x;
            }
            if (invertY)
            {
                newDirection.y = -newDirection.y;
            }

            // The speed is applied on top of the per-frame delta and multiplied by deltaTime again
            // when moving.
            newDirection *= movementSpeed;

            transform.position += newDirection * Time.deltaTime;
        }

        void LerpCamera()
        {
            // With timeToMove 2, each second adds 0.5. Vector3.Lerp clamps, so the camera lands
            // exactly on the target on the frame the fraction reaches 1.
            lerpRange += Time.deltaTime / timeToMove;

            transform.position = Vector3.Lerp(startingPos, target, lerpRange);

            if (lerpRange >= 1)
            {
                StopMovingToTarget();
            }
        }

        /// <summary>
        /// Calling StopMovingToTarget first resets lerpRange, so a new glide begins from the
        /// current position. The target's z is replaced with the camera's own z so the glide never
        /// changes depth.
        /// </summary>
        public void MoveToTarget(Vector3 newTarget, float newTimeToMove, bool allowInterruption = false)
        {
            StopMovingToTarget();
            startingPos = transform.position;
            target = newTarget;
            target.z = startingPos.z;
            timeToMove = newTimeToMove;
            isMovingToTarget = true;
            enableMouseInput = false;
            enableMouseInput = false;
            inputInterruptMoving = allowInterruption;
        }

        public void AllowMovement(bool allow)
        {
            this.allow = allow;
        }

        /// <summary>
        /// Ends any glide and clears the interrupt flag; lerpRange returns to 0 ready for the next
        /// MoveToTarget.
        /// </summary>
        public void StopMovingToTarget()
        {
            isMovingToTarget = false;
            enableMouseInput = true;
            enableMouseInput = true;
            inputInterruptMoving = false;

            lerpRange = 0;
        }

        public static CameraMovement instance;
    }
}
