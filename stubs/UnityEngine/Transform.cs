// Part of the stand-in for the Unity engine: Transform and RectTransform. Rotation is kept but not used for positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Positions compose as the parent's position plus the child's offset scaled by the parent's
    /// lossy scale. Rotations compose by adding Euler angles, not by multiplying quaternions as
    /// Unity does.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp, ls = new Vector3(1f, 1f, 1f);
        internal Quaternion lr;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        public Vector3 lossyScale => parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 position
        {
            get => parentT is null ? lp : parentT.position + Vector3.Scale(lp, parentT.lossyScale);
            set
            {
                if (parentT is null)
                {
                    lp = value;
                    return;
                }
                Vector3 p = parentT.position, s = parentT.lossyScale;
                lp = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get => parentT is null ? lr : Quaternion.Euler(parentT.rotation.e + lr.e);
            set => lr = parentT is null ? value : Quaternion.Euler(value.e - parentT.rotation.e);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Keeps the world position, rotation and scale, as Unity's SetParent does by default.
        public void SetParent(Transform p)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(p);
            position = pos;
            rotation = rot;
            Vector3 ps = p is null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
            ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            go.RefreshTree();
        }

        internal void Attach(Transform p)
        {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }

        internal virtual void CopyFrom(Transform s)
        {
            lp = s.lp;
            lr = s.lr;
            ls = s.ls;
        }

        public void Rotate(Vector3 eulers) => lr = Quaternion.Euler(lr.e + eulers);

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void Translate(Vector3 translation) => position = position + translation;

        /// <summary>
        /// Unity applies the inverse world rotation; this returns the direction unchanged.
        /// </summary>
        public Vector3 InverseTransformDirection(Vector3 direction) => direction;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            // Unity measures this from the anchors; here it is localPosition's x and y.
            get => lp;
            set => lp = new Vector3(value.x, value.y, lp.z);
        }

        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            if (s is RectTransform r)
                sizeDelta = r.sizeDelta;
        }

        // Bottom-left, top-left, top-right, bottom-right of a rectangle of sizeDelta centred on the position.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Vector3 c = position, s = lossyScale;
            float w = sizeDelta.x * s.x / 2f, h = sizeDelta.y * s.y / 2f;
            fourCornersArray[0] = new Vector3(c.x - w, c.y - h, c.z);
            fourCornersArray[1] = new Vector3(c.x - w, c.y + h, c.z);
            fourCornersArray[2] = new Vector3(c.x + w, c.y + h, c.z);
            fourCornersArray[3] = new Vector3(c.x + w, c.y - h, c.z);
        }
    }
}
