/*
 * Zooms an orthographic camera with a two-finger pinch and can animate its size to a target over
 * time. Update does nothing while the game is paused. Otherwise it reads the pinch when touch is
 * enabled and steps any active zoom animation. ZoomToTarget switches off the input flags until
 * StopTargetZoom restores them, so a pinch cannot fight the animation. CameraMovement reads cam
 * and the size limits to scale its pan speed.
 */
using UnityEngine;

namespace Lorlara
{
    public class PinchAndZoom : MonoBehaviour
    {
        [Header("Touch Settings")]
        public bool enableTouchInput = true;
        public float zoomSpeed = 2;
        public float minCameraSize = 1;
        public float maxCameraSize = 8;

        [Header("Scroll Wheel Settings")]
        public bool enableMouseInput = true;
        public float scrollZoomSpeed = 60;
        public bool invertWheel = true;

        /// <summary>
        /// Hidden in the inspector because Awake fills it; it stays public so CameraMovement can
        /// read the camera's size.
        /// </summary>
        [HideInInspector]
        public Camera cam;

        bool isZoomingToTarget;

        float startZoom, targetZoom, zoomTime;
        float lerpRange;

        void Awake()
        {
            cam = GetComponent<Camera>();
        }

        // Update is called once per frame
        void Update()
        {
            if (GameManager.Instance.Paused)
            {
                return;
            }


            if (enableTouchInput)
            {
                CalculateTouchInput();
            }

            if (isZoomingToTarget)
            {
                LerpZoom();
            }
        }

        void CalculateTouchInput()
        {
            // Requiring exactly two touches separates pinching from the one-finger pan.
            if (Input.touchCount == 2)
            {
                Touch touch1 = Input.GetTouch(0);
                Touch touch2 = Input.GetTouch(1);

                // Subtracting each touch's delta rebuilds where the finger was on the previous
                // touch update.
                Vector2 touch1PrevPos = touch1.position - touch1.deltaPosition;
                Vector2 touch2PrevPos = touch2.position - touch2.deltaPosition;

                float prevMagnitude = (touch1PrevPos - touch2PrevPos).magnitude;
                float curMagnitude = (touch1.position - touch2.position).magnitude;

                // Positive when the fingers move together, which enlarges the size and zooms out.
                // For example, 200 to 150 pixels gives +50; with zoomSpeed 2 and 0.02 s this adds
                // 2 to the size.
                float difference = prevMagnitude - curMagnitude;

                ChangeCameraSize(difference);
            }
        }

        void ChangeCameraSize(float increment)
        {
            float cameraZoomProgress = increment * zoomSpeed * Time.deltaTime;

            cameraZoomProgress = cam.orthographicSize + cameraZoomProgress;

            // Clamping keeps pinch zoom within minCameraSize and maxCameraSize.
            cam.orthographicSize = Mathf.Clamp(cameraZoomProgress, minCameraSize, maxCameraSize);
        }

        void LerpZoom()
        {
            // With zoomTime 0.5, each second adds 2. Mathf.Lerp clamps, so the size ends exactly
            // on the target.
            lerpRange += Time.deltaTime / zoomTime;

            cam.orthographicSize = Mathf.Lerp(startZoom, targetZoom, lerpRange);

            if (lerpRange >= 1)
            {
                StopTargetZoom();
            }

        }

        public void ZoomToTarget(float newTargetZoom, float newZoomTime)
        {
            // Out-of-range targets are clamped rather than rejected, so the animation still runs.
            if (newTargetZoom > maxCameraSize || newTargetZoom < minCameraSize)
            {
                Debug.LogWarning("Target zoom value used was not within the range of the max and min zoom. It will be clamped instead");
                newTargetZoom = Mathf.Clamp(newTargetZoom, minCameraSize, maxCameraSize);
            }

            startZoom = cam.orthographicSize;
            targetZoom = newTargetZoom;
            zoomTime = newZoomTime;
            lerpRange = 0;
            isZoomingToTarget = true;

            // Touch input is off for the duration of the animation; StopTargetZoom turns it back
            // on.
            enableTouchInput = false;
            enableMouseInput = false;
        }

        /// <summary>
        /// Re-enables both input flags unconditionally, even if they were off before ZoomToTarget.
        /// </summary>
        public void StopTargetZoom()
        {
            lerpRange = 0;
            isZoomingToTarget = false;
            enableTouchInput = true;
            enableMouseInput = true;
        }
    }
}
