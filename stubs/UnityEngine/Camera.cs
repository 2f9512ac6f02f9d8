// Part of the stand-in for the Unity engine: an orthographic Camera (its position is the view centre, y up) and 2D box picking.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect => (float)Engine.ScreenWidth / Engine.ScreenHeight;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.Objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null && c.enabled)
                            return c;
                    }
                return null;
            }
        }

        float UnitsPerPixel => 2f * orthographicSize / Engine.ScreenHeight;

        /// <summary>
        /// Ignores the camera's rotation, which Unity applies.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Engine.ScreenWidth / 2f) * UnitsPerPixel,
                c.y + (position.y - Engine.ScreenHeight / 2f) * UnitsPerPixel, c.z + position.z);
        }

        // For the host: the inverse of ScreenToWorldPoint.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Engine.ScreenWidth / 2f,
                (position.y - c.y) / UnitsPerPixel + Engine.ScreenHeight / 2f, position.z - c.z);
        }

        /// <summary>
        /// The ray always points along world +z, while Unity's follows the camera's forward
        /// direction.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(position), Vector3.forward);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // Only a point test (the game casts with a zero or forward direction); of several boxes the smallest wins.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            BoxCollider2D best = null;
            float bestArea = float.MaxValue;
            foreach (GameObject g in Engine.Objects)
            {
                if (!g.activeInHierarchy)
                    continue;
                foreach (Component c in g.components)
                    if (c is BoxCollider2D box && box.enabled)
                    {
                        Vector3 p = g.transform.position, s = g.transform.lossyScale;
                        float w = Math.Abs(box.size.x * s.x), h = Math.Abs(box.size.y * s.y);
                        // Box rotation is ignored, unlike Unity's colliders, which turn with their
                        // transform.
                        if (Math.Abs(origin.x - p.x - box.offset.x * s.x) <= w / 2f && Math.Abs(origin.y - p.y - box.offset.y * s.y) <= h / 2f && w * h < bestArea)
                        {
                            best = box;
                            bestArea = w * h;
                        }
                    }
            }
            return new RaycastHit2D { collider = best };
        }
    }
}
