/*
 * Keeps an orthographic camera inside a sprite's world bounds. Each LateUpdate clamps the position
 * so that the visible area's edges do not pass the sprite's edges. With no sprite assigned, it
 * logs and leaves the position alone.
 */
using UnityEngine;

namespace Lorlara
{
    public class CameraBoundaries : MonoBehaviour
    {
        public SpriteRenderer boundarySpriteRenderer;

        private Camera cam;

        void Awake()
        {
            cam = GetComponent<Camera>();
        }

        // Use LateUpdate instead of just Update to make sure the camera is where it should be before clamping the position
        void LateUpdate()
        {
            transform.position = ClampPositionToBounds(transform.position);
        }

        Vector3 ClampPositionToBounds(Vector3 position)
        {
            if (boundarySpriteRenderer == null)
            {
                Debug.Log("No BoundSprite set, can not clamp position.");
                return position;
            }

            // orthographicSize is the half-height of the view, and multiplying it by aspect gives
            // the half-width. For example, with size 5, aspect 2 and a sprite spanning x from -20
            // to 20, x is clamped to the range -10 to 10.
            position.x = Mathf.Clamp(position.x, boundarySpriteRenderer.bounds.min.x + cam.orthographicSize * cam.aspect, boundarySpriteRenderer.bounds.max.x - cam.orthographicSize * cam.aspect);
            position.y = Mathf.Clamp(position.y, boundarySpriteRenderer.bounds.min.y + cam.orthographicSize, boundarySpriteRenderer.bounds.max.y - cam.orthographicSize);

            return position;
        }
    }
}
