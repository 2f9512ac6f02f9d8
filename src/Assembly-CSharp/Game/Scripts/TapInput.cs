/*
 * Turns taps on 2D colliders into IInteractable.Interact calls. For each touch, the object under
 * the finger when it goes down is remembered by finger id, and the interaction fires only if the
 * same object is under the finger when it lifts. Camera touch panning is turned off while a finger
 * rests on an interactable and turned back on when the finger moves off it, lifts or is cancelled.
 * Input is ignored while the game is paused or in decoration mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara {
    public class TapInput : MonoBehaviour {
        public CameraMovement camMovement;

        private Camera cam;
        private Vector3 worldPos;
        private RaycastHit2D hit;
        private Touch touch;
        private IInteractable interactable;
        /// <summary>
        /// One remembered object per finger id; Awake fills it with nulls so ids 0 to 3 can be
        /// indexed directly.
        /// </summary>
        private List<GameObject> primedObject = new List<GameObject>();
        private const int primedCount = 4;

        private void Awake() {
            cam = GetComponent<Camera>();

            for (int i = 0; i < primedCount; i++) {
                primedObject.Add(null);
            }
        }

        private void Update() {
            if (GameManager.Instance.Paused || DecorationManager.DecorationMode) {
                return;
            }

            CalculateTouchInput();
        }

        /// <summary>
        /// Mouse version of the touch logic using slot 0: a press remembers the object under the
        /// cursor, and a release interacts if the same object is still under it, otherwise it
        /// clears the slot.
        /// </summary>
        private void CalculateMouseInput() {
            worldPos = Vector3.zero;

            if (Input.GetMouseButtonDown(0)) {
                worldPos = cam.ScreenToWorldPoint(Input.mousePosition);
                primedObject[0] = CheckForInteractable(worldPos);
            }

            if (Input.GetMouseButtonUp(0)) {
                worldPos = cam.ScreenToWorldPoint(Input.mousePosition);

                if (primedObject[0] == CheckForInteractable(worldPos)) {
                    InteractWithObject(primedObject[0]);
                }
                else {
                    primedObject[0] = null;
                }
            }
        }

        private void CalculateTouchInput() {
            for (int i = 0; i < Input.touchCount; i++) {
                touch = Input.GetTouch(i);
                worldPos = Vector3.zero;

                // Fingers with ids outside 0 to 3, such as id 4, are skipped.
                if (touch.fingerId < 0 || touch.fingerId >= primedCount) {
                    continue;
                }

                switch (touch.phase) {
                    case TouchPhase.Began:
                        worldPos = cam.ScreenToWorldPoint(touch.position);
                        primedObject[touch.fingerId] = CheckForInteractable(worldPos);

                        if ((primedObject[touch.fingerId]) != null) {
                            camMovement.enableTouchInput = false;
                        }

                        break;

                    case TouchPhase.Moved:
                        worldPos = cam.ScreenToWorldPoint(touch.position);

                        // Moving off the remembered object hands the drag back to the camera, but
                        // the object stays remembered, so lifting over it again still interacts.
                        if (CheckForInteractable(worldPos) != primedObject[touch.fingerId]) {
                            camMovement.enableTouchInput = true;
                        }

                        break;

                    case TouchPhase.Ended:
                        worldPos = cam.ScreenToWorldPoint(touch.position);

                        // A touch that starts and ends over empty space compares null with null;
                        // InteractWithObject then returns without doing anything.
                        if (primedObject[touch.fingerId] == CheckForInteractable(worldPos)) {
                            InteractWithObject(primedObject[touch.fingerId]);
                            primedObject[touch.fingerId] = null;
                        }

                        camMovement.enableTouchInput = true;

                        break;

                    case TouchPhase.Canceled:
                        primedObject[touch.fingerId] = null;
                        camMovement.enableTouchInput = true;

                        break;
                }
            }
        }

        private GameObject CheckForInteractable(Vector3 position) {
            // Only the first collider hit is considered, and it counts only if it has an
            // IInteractable component.
            hit = Physics2D.Raycast(position, Vector3.forward);

            if (hit) {
                interactable = hit.collider.GetComponent<IInteractable>();

                if (interactable != null) {
                    return hit.collider.gameObject;
                }
            }

            return null;
        }

        private void InteractWithObject(GameObject target) {
            if (target == null) {
                return;
            }

            // Every IInteractable on the object is triggered, not only the one found by the check.
            var multipleInteractions = target.GetComponents<IInteractable>();

            foreach (var item in multipleInteractions) {
                item.Interact();
            }
        }
    }
}
